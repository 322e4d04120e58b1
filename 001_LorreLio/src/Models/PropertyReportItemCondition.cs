/*
 * Condition and cleanliness entry for one inventory item in a room of a report, linked by
 * ReportId, InventoryId, RoomId and PropertyUUID. It derives from BaseViewModel, not BaseEntity,
 * so it declares its own Add, Update, Delete and Archived flags. The two image properties go
 * through SetObservableProperty so that bindings update, and carry Ignore and JsonIgnore.
 * PhotoUrls and PreviousInventory stay out of the table but are still serialized to JSON.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using LorreLio.Database;
using SQLite;
using LorreLio.ViewModels;
using Newtonsoft.Json;

namespace LorreLio.Models
{
    public class PropertyReportItemCondition : BaseViewModel,IEntity
    {
        [JsonIgnore]
        private ImageSource _ConditionImage;
        [JsonIgnore]
        private ImageSource _CleanlinessImage;

        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; } = null;

        public Guid ReportId { get; set; }

        public Guid InventoryId { get; set; }

        public Guid RoomId { get; set; }

        public Guid? PropertyUUID { get; set; }
        public string ReportType { get; set; }

        /// <summary>
        /// Set to the local time when the object is built, unless a caller or loader overwrites it.
        /// </summary>
        public DateTime ExpiryDate { get; set; } = DateTime.Now;

        public string Condition { get; set; }

        public string Cleanliness { get; set; }

        [Ignore,JsonIgnore]
        public ImageSource ConditionImage { get=>_ConditionImage;
            set
            {
                SetObservableProperty(ref _ConditionImage, value);
               
            }
        }

        [Ignore, JsonIgnore]
        public ImageSource CleanlinessImage
        {
            get =>_CleanlinessImage;
            set
            {
                SetObservableProperty(ref _CleanlinessImage, value);

            }
        }

        [Ignore,JsonIgnore]
        public string PreviousInspectionHeader { get; set; }
        [Ignore]
        public List<PropertyReportItemConditionPhotos> PhotoUrls { get; set; }
        /// <summary>
        /// Links an earlier entry for comparison; it is not stored in the row.
        /// </summary>
        [Ignore]
        public PropertyReportItemCondition PreviousInventory { get; set; }
        [Ignore,JsonIgnore]
        public string Group { get; set; }

        public string Notes { get; set; }
        public string Supplier { get; set; }
        public bool IsPresent { get; set; }

        public bool Add { get; set; }
        public bool Update { get; set; }
        public bool Delete { get; set; }
        public bool Archived { get; set; }
    }
}
