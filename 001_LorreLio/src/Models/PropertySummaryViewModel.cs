/*
 * Copies a property's details into a bindable summary for a property list and works out how it is
 * drawn. IsSynced and AutoSync choose the text colours, image opacity, cloud icon and fill colour.
 * Because those getters compute on every read, the two setters raise change notices for them. The
 * picture falls back from stored bytes, to ImageService.GetFromDisk's result, to a cached
 * placeholder. The furnishing and property-type strings choose icon file names, and the device
 * idiom decides grid placement.
 */
using System;
using Newtonsoft.Json;
using SQLite;
using Xamarin.Forms;
using LorreLio.ViewModels;
using LorreLio.Service;
using LorreLio.Database;
using System.IO;

namespace LorreLio.Models
{
    public class PropertySummaryViewModel : BaseViewModel
    {
        private byte[] photoBinary;
        private bool _editPropertyVisible;
        public PropertySummaryViewModel()
        {
        }

        /// <summary>
        /// p must be non-null. AutoSync is assigned through its setter, so its dependent notices
        /// fire during construction. Archived can only be set here, because its setter is private.
        /// </summary>
        public PropertySummaryViewModel(Property p, bool autoSync, bool isRestrictedAccess)
        {
            Id = p.Id;
            PhotoBinary = p.PhotoBinary;
            ImageUrl = p.ImageUrl;
            Address = p.Address;
            Furnishings = p.Furnishings;
            Beds = p.Beds;
            Bathrooms = p.Bathrooms;
            PropertyType = p.PropertyType;
            PropUUID = p.UUID;
            IsRestrictedAccess = isRestrictedAccess;
            AutoSync = autoSync;
            Archived = p.Archived;
        }

        public int? Id { get; set; }

        /// <summary>
        /// A change to the sync state updates the sync icon, colours and opacity worked out from it.
        /// </summary>
        private bool isSynced { get; set; }
        /// <summary>
        /// The setter raises notices for all five properties that read IsSynced, even when the
        /// value does not change.
        /// </summary>
        public bool IsSynced { 
            get {
                return isSynced;
            }
            set
            {
                isSynced = value;
                OnPropertyChanged("AddressTextColor");
                OnPropertyChanged("ImageOpacity");
                OnPropertyChanged("SyncImage");
                OnPropertyChanged("SyncFillColour");
                OnPropertyChanged("LabelTextColor");
            }
        }
        public DateTime? NextAppointment { get; set; }

        public int NextAppointmentDay { get; set; }

        /// <summary>
        /// True only when NextAppointmentDay is above zero. NextAppointment itself is not read, and
        /// changing either value raises no notice.
        /// </summary>
        public bool ShowAppointment { 

            get
            {
                return NextAppointmentDay > 0;
            }

        }
        public double ImageOpacity
        {
            get
            {
                if (IsSynced)
                {
                    return 1;
                }
                return 0.1;
            }
         }

        public bool IsRestrictedAccess { get; set; }
        private bool autoSync { get; set; }
        /// <summary>
        /// Raises notices for the cloud icon, fill colour and label colour. The opacity and address
        /// colour depend on IsSynced alone and are not raised here.
        /// </summary>
        public bool AutoSync { 
            get {
                return autoSync;
            } 
            set
            {
                autoSync = value; 
                OnPropertyChanged("SyncImage");
                OnPropertyChanged("SyncFillColour");
                OnPropertyChanged("LabelTextColor");
            }
        }

        public bool Archived { get; private set; }

        /// <summary>
        /// Colours are returned as hex strings. A synced property gets the darker grey and an
        /// unsynced one a lighter shade, both here and in LabelTextColor.
        /// </summary>
        public String AddressTextColor
        {
            get
            {
                if(IsSynced )
                {
                    return "#9A9A9A";
                }
                return "#d1cbcb";
            }
        }

        public String LabelTextColor
        {
            get
            {
                if (IsSynced)
                {
                    return "#CBCBCB";
                }
                return "#f2f0f0";
            }
        }


        public byte[] PhotoBinary
        {
            get { return photoBinary; }
            set
            {
                photoBinary = value;
                this.OnPropertyChanged("Image");
            }
        }
        public string ImageUrl { get; set; }

        public string Address { get; set; }

        public string Furnishings { get; set; }

        public int Beds { get; set; }

        public int Bathrooms { get; set; }

        public string PropertyType { get; set; }

        public Guid? PropUUID { get; set; }

        /// <summary>
        /// EditPropertyNotVisible is computed from the same field, so it is raised here to keep the
        /// pair in step.
        /// </summary>
        public bool EditPropertyVisible
        {
            get
            {
                return _editPropertyVisible;
            }
            set
            {
                SetObservableProperty(ref _editPropertyVisible, value);
                OnPropertyChanged("EditPropertyNotVisible");
            }
        }

        public bool EditPropertyNotVisible
        {
                get
            {
                return !_editPropertyVisible;
            }
        }

        /// <summary>
        /// On a phone the item sits in column 0 of row 1 and spans two columns. On any other idiom
        /// it sits in column 1 of row 0 with a span of 1.
        /// </summary>
        public int PropertyListGridColumn
        {
            get
            {
                int dc = 1;
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    dc = 0;
                }
                return dc;
            }
        }

        public int PropertyListGridSpan
        {
            get
            {
                int dc = 1;
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    dc = 2;
                }
                return dc;
            }
        }

        public int PropertyListGridRow
        {
            get
            {
                int dc = 0;
                if (Device.Idiom == TargetIdiom.Phone)
                {
                    dc = 1;
                }
                return dc;
            }
        }
        private ImageSource _placeholderproperty { get; set; }

        public ImageSource PlaceholderProperty {
            get
            {
                if (_placeholderproperty == null)
                {
                    _placeholderproperty = ImageSource.FromFile("placeholderproperty.png");
                }

                return _placeholderproperty;
            }

        }

        /// <summary>
        /// Each read of the stream source opens a new MemoryStream over the same bytes. Changing
        /// ImageUrl raises no Image notice; only the PhotoBinary setter does.
        /// </summary>
        public ImageSource Image
        {
            get
            {
                if (PhotoBinary != null)
                    return ImageSource.FromStream(() => new MemoryStream(PhotoBinary));
                else if (!string.IsNullOrWhiteSpace(ImageUrl))
                {
                    // try to grab the file from local storage
                    var imageFromDisk = ImageService.GetFromDisk(ImageUrl);
                    if (imageFromDisk != null)
                        return imageFromDisk;
                }
                return PlaceholderProperty;
            }
        }

        public ImageSource FurnishedImage
        {
            get
            {
                // Null or empty text shows the furnished icon, as does any text without
                // "unfurnished" in any letter case. "Part furnished" gives furnished.png and
                // "Unfurnished" gives unfurnished.png. The string converts implicitly to a file
                // ImageSource.
                return string.IsNullOrEmpty(Furnishings) || !Furnishings.ToLower().Contains("unfurnished") ? "furnished.png" : "unfurnished.png";
            }
        }

        public ImageSource SyncImage
        {
            get
            {
                // Either flag shows the done icon. Only when both are false does the download icon
                // appear, and the fill colour turns White.
                return AutoSync || IsSynced ? "ic_cloud_done_blue_light_36dp.png" : "ic_cloud_download_blue_light_36dp.png";
            }
        }

        public string SyncFillColour
        {
            get
            {
                return !AutoSync && !IsSynced ? "White" : "#240fa8";
            }
        }

        public ImageSource PropertyTypeImage
        {
            get
            {
                // Matches whole lowercased values, so "Semi-Detached" gives semidetached.png.
                // "detached" and any unlisted type fall through to detached.png, and a null type
                // gives semidetached.png.
                if (PropertyType != null)
                {
                    switch (PropertyType.ToLower())
                    {
                        case "terraced":
                            return "terraced.png";
                        case "bungalow":
                            return "bungalow.png";
                        case "semi-detached":
                            return "semidetached.png";
                        case "flat":
                            return "flat.png";
                        default:
                            return "detached.png";
                    }
                }
                else
                {
                    return "semidetached.png";
                }
            }
        }
    }
}
