/*
 * Signature image of one contact on one report, kept as bytes or a photo URL; only ContactId and
 * ReportId are stored, because the Contact object carries Ignore.
 */
using LorreLio.Database;
using LorreLio.ViewModels;
using SQLite;
using System;
using Xamarin.Forms;

namespace LorreLio.Models
{
    public class Signature : BaseViewModel, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; } = null;
        public byte[] SignatureImage { get; set; }
        [Ignore]
        public PropertyContact Contact { get; set; }
        public Guid ContactId { get; set; }
        public Guid ReportId { get; set; }
        public bool Archived { get; set; }
        public bool Add { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public string SignatureImagePhotoUrl { get; set; }

    }
}
