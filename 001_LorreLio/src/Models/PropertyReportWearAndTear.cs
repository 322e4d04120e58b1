/*
 * Records a change to an inventory item within a report and room as a SQLite row. It holds the
 * from and to values as strings, whether a charge applies, the charge and additional charge as
 * doubles, and comments.
 */
using LorreLio.Database;
using SQLite;
using System;

namespace LorreLio.Models
{
    public class PropertyReportWearAndTear : BaseEntity, IEntity
    {
        [NotNull, PrimaryKey]
        public Guid? UUID { get; set; }

        public Guid InventoryId { get; set; }

        public Guid ReportId { get; set; }

        public Guid RoomId { get; set; }

        public string ChangeFrom { get; set; }

        public string ChangeTo { get; set; }

        public bool HasCharge { get; set; }

        public double Charge { get; set; }

        public double AdditionalCharge { get; set; }

        public string AdditionalComments { get; set; }

    }
}
