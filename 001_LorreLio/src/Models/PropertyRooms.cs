/*
 * Describes one room of a property as a SQLite row and a bindable object, keyed by Guid and tied
 * to the property's Guid. Its item links travel in JSON but are not stored in the row. The
 * check-in, check-out and last-inspection icons and the check-in icon colour are display-only and
 * are set through SetObservableProperty.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using SQLite;
using LorreLio.ViewModels;
using Newtonsoft.Json;
using LorreLio.Database;

namespace LorreLio.Models
{
    public class PropertyRooms : BaseViewModel, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; }

        public Guid? PropertyUUID { get; set; }

        public string Title { get; set; }

        public string Type { get; set; }

        [Ignore]
        public List<PropertyRoomInventory> Inventory { get; set; }

        public bool Add { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public bool Archived { get; set; }

        public DateTime? LastUpdated { get; set; }

        [JsonIgnore]
        private ImageSource _checkOutImage;
        [Ignore, JsonIgnore]
        public ImageSource CheckOutImage
        {
            get { return _checkOutImage; }
            set { SetObservableProperty(ref _checkOutImage, value); }
        }


        /// <summary>
        /// Every new instance starts with colour #8CCE5E, including rows loaded from SQLite, since
        /// Ignore leaves the property at this initial value.
        /// </summary>
        [JsonIgnore]
        private Color _checkInImageForeground = Color.FromHex("#8CCE5E");
        [Ignore, JsonIgnore]
        public Color CheckInImageForeground
        {
            get { return _checkInImageForeground; }
            set { SetObservableProperty(ref _checkInImageForeground, value); }
        }

        [JsonIgnore]
        private ImageSource _checkInImage;
        [Ignore, JsonIgnore]
        public ImageSource CheckInImage
        {
            get { return _checkInImage; }
            set { SetObservableProperty(ref _checkInImage, value); }
        }

        [JsonIgnore]
        private ImageSource _lastinspectionImage;
        [Ignore, JsonIgnore]
        public ImageSource CheckLastInspectionImage
        {
            get { return _lastinspectionImage; }
            set { SetObservableProperty(ref _lastinspectionImage, value); }
        }

        /// <summary>
        /// Both completion flags are marked Ignore only, so they go into JSON but are not stored,
        /// and they read false after a load from the table.
        /// </summary>
        [Ignore]
        public bool CheckInComplete { get; set; }

        [Ignore]
        public bool CheckOutComplete { get; set; }

    }
}
