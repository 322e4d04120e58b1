/*
 * Report on a property, stored with its name, date, type and signature data; the inventory,
 * wear-and-tear and signature lists carry Ignore, so they are kept out of the table. IsDraft needs
 * Archived set and Signatures null, so an archived report read from the table counts as a draft
 * until Signatures is assigned. An empty list is not null, so it clears draft state. Colour and
 * Icon follow IsDraft.
 */
using LorreLio.Database;
using LorreLio.Service;
using SQLite;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace LorreLio.Models
{
    public class PropertyReport:BaseEntity,IEntity
    {
        [PrimaryKey,NotNull]
        public Guid? UUID { get; set; } = null;
        public Guid? PropertyUUID { get; set; }

        public string ReportName { get; set; }
        public DateTime Date { get; set; }
        public string ReportType { get; set; }

        [Ignore]
        public List<PropertyReportItemCondition> Inventory { get; set; }

        [Ignore]
        public virtual List<PropertyReportWearAndTear> WearAndTear { get; set; }

        [Ignore]
        public virtual List<Signature> Signatures { get; set; }
        public byte[] SignatureImage { get; set; }
        public string Signature { get; set; }
        [Ignore]
        public bool IsDraft { get => Archived && Signatures == null; }
        [Ignore]
        public string Colour
        {
            get
            {
                return IsDraft ? "#eec051" : "#9f9f9f";
            }
        }
        [Ignore]
        public string Icon
        {
            get
            {
                return IsDraft ? "selected_partial.png" : "ic_more_horiz.png";
            }
        }

      
    }
}
