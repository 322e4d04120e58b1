/*
 * Stores one appointment as a SQLite row keyed by a nullable Guid, with an int property id, a
 * From–To time range, type and branch strings, and archive, add, update and delete flags.
 */
using LorreLio.Database;
using LorreLio.ViewModels;
using SQLite;
using System;

namespace LorreLio.Models
{
    public class Appointment : BaseViewModel, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; }

        public int PropertyId { get; set; }

        public DateTime From { get; set; }

        public DateTime To { get; set; }
        
        public string AppointmentType { get; set; }

        public string ReportType { get; set; }

        public string BranchName { get; set; }

        public string BranchGroup { get; set; }

        public bool Archived { get; set; }

        public bool Add { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }
    }
}
