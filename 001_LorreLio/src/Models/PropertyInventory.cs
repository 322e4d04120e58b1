/*
 * Describes one inventory item in a room as both a SQLite row and a bindable object. The name,
 * group, selection, condition, cleanliness, expiry date and the add, update, delete and archive
 * flags are stored columns and also JSON fields. Members marked Ignore are left out of the table,
 * and those also marked JsonIgnore are left out of JSON as well. That second group holds the
 * marker icons and note text for the current report and for the check-in report, all set through
 * SetObservableProperty.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using LorreLio.ViewModels;
using LorreLio.Database;

namespace LorreLio.Models
{
    public class PropertyInventory : BaseViewModel, IEntity
    {
        [PrimaryKey, NotNull]
        public Guid? UUID { get; set; }

        public Guid? PropertyRoomId { get; set; }

        public string Name { get; set; }

        public string Group { get; set; }

        public bool Selected { get; set; }

        /// <summary>
        /// Ignore keeps the photo list out of the table, but with no JsonIgnore it still goes into
        /// JSON. Its elements are PropertyReportItemConditionPhotos rows.
        /// </summary>
        [Ignore]
        public List<PropertyReportItemConditionPhotos> InventoryImages { get; set; }

        /// <summary>
        /// Condition and Cleanliness are free strings; nothing in this class ties them to the
        /// ConditionValue and CleanlinessValue enums of PropertyRoomInventory.
        /// </summary>
        public string Condition { get; set; }

        public string Cleanliness { get; set; }

        /// <summary>
        /// ItemIsPresent has the same split: it is serialized to JSON but never stored in the
        /// table, so it reads false after a load from SQLite.
        /// </summary>
        [Ignore]
        public bool ItemIsPresent { get; set; }

        public DateTime? ExpiryDate { get; set; }

        /// <summary>
        /// JsonIgnore on each private field is paired with JsonIgnore and Ignore on its public
        /// property, so these display values reach neither JSON nor the table.
        /// </summary>
        [JsonIgnore]
        private ImageSource _selectedImageSource;
        [Ignore, JsonIgnore]
        public ImageSource SelectedImageSource
        {
            get { return _selectedImageSource; }
            set { SetObservableProperty(ref _selectedImageSource, value); }
        }


        /// <summary>
        /// A plain auto-property that goes through no setter helper, unlike the image properties
        /// around it, so setting it raises no change notice.
        /// </summary>
        [Ignore, JsonIgnore]
        public bool IsHidden { get; set; }


        [JsonIgnore]
        private bool _quickSetGoodVisible;

        [Ignore, JsonIgnore]
        public bool QuickSetGoodVisible
        {
            get { return _quickSetGoodVisible; }
            set { SetObservableProperty(ref _quickSetGoodVisible, value); }
        }

        #region Properties for an icon indicating that a note exists for the particular type of report

        /// <summary>
        /// These three icons belong to the current report. The region below holds two separately
        /// named triplets for the check-in report, and each property there is independent of the
        /// others.
        /// </summary>
        [JsonIgnore]
        private ImageSource _ConditionImage;

        [JsonIgnore, Ignore]
        public ImageSource ConditionImage
        {
            get { return _ConditionImage; }
            set { SetObservableProperty(ref _ConditionImage, value); }
        }

        [JsonIgnore]
        private ImageSource _PhotoImage;

        [JsonIgnore, Ignore]
        public ImageSource PhotoImage
        {
            get { return _PhotoImage; }
            set { SetObservableProperty(ref _PhotoImage, value); }
        }
        [JsonIgnore]
        private ImageSource _NotesImage;

        [JsonIgnore, Ignore]
        public ImageSource NotesImage
        {
            get { return _NotesImage; }
            set { SetObservableProperty(ref _NotesImage, value); }
        }


        #endregion


        #region Properties for an icon indicating that a note exists for the particular type of check in report

        [JsonIgnore]
        private ImageSource _checkInImagePhotoImage;

        [JsonIgnore, Ignore]
        public ImageSource CheckInImagePhotoImage
        {
            get { return _checkInImagePhotoImage; }
            set { SetObservableProperty(ref _checkInImagePhotoImage, value); }
        }
        [JsonIgnore]
        private ImageSource _checkInImageNotesImage;

        [JsonIgnore, Ignore]
        public ImageSource CheckInImageNotesImage
        {
            get { return _checkInImageNotesImage; }
            set { SetObservableProperty(ref _checkInImageNotesImage, value); }
        }

        [JsonIgnore]
        private ImageSource _checkInImageConditionImage;

        [JsonIgnore, Ignore]
        public ImageSource CheckInImageConditionImage
        {
            get { return _checkInImageConditionImage; }
            set { SetObservableProperty(ref _checkInImageConditionImage, value); }
        }

        [JsonIgnore]
        private ImageSource _ConditionImageCheckin;

        [JsonIgnore, Ignore]
        public ImageSource ConditionImageCheckin
        {
            get { return _ConditionImageCheckin; }
            set { SetObservableProperty(ref _ConditionImageCheckin, value); }
        }

        [JsonIgnore]
        private ImageSource _PhotoImageCheckin;

        [JsonIgnore, Ignore]
        public ImageSource PhotoImageCheckin
        {
            get { return _PhotoImageCheckin; }
            set { SetObservableProperty(ref _PhotoImageCheckin, value); }
        }

        [JsonIgnore]
        private ImageSource _NotesImageCheckin;

        [JsonIgnore, Ignore]
        public ImageSource NotesImageCheckin
        {
            get { return _NotesImageCheckin; }
            set { SetObservableProperty(ref _NotesImageCheckin, value); }
        }

        #endregion

        #region Properties for storing notes for the particular type of check in report

        /// <summary>
        /// Note text for the check-in report, which, like the icons, is kept out of both JSON and
        /// the table.
        /// </summary>
        [JsonIgnore]
        private string _reportGroupSpecificTextCheckin;

        [JsonIgnore, Ignore]
        public string ReportGroupSpecificTextCheckin
        {
            get { return _reportGroupSpecificTextCheckin; }
            set { SetObservableProperty(ref _reportGroupSpecificTextCheckin, value); }
        }

        #endregion

        #region Properties for storing notes for the particular type of report

        [JsonIgnore]
        private string _reportGroupSpecificText;

        [JsonIgnore, Ignore]
        public string ReportGroupSpecificText
        {
            get { return _reportGroupSpecificText; }
            set { SetObservableProperty(ref _reportGroupSpecificText, value); }
        }

        #endregion


        public bool Add { get; set; }

        public bool Update { get; set; }

        public bool Delete { get; set; }

        public bool Archived { get; set; }

    }
}
