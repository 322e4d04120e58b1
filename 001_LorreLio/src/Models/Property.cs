/*
 * Models a property as a SQLite row and a JSON object, and raises change notifications for
 * bindable state. The UUID key is written to JSON as "PropUUID". Contacts, reports, rooms and the
 * display helpers carry Ignore, so they are kept out of the table. Image, FurnishedImage and
 * PropertyTypeImage choose pictures from the stored data. The grid properties switch the list
 * layout between phone and other devices.
 */
using LorreLio.Database;
using LorreLio.Service;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace LorreLio.Models
{
    public class Property : BaseEntity, INotifyPropertyChanged,IEntity
    {
        /// <summary>
        /// Defaults to null, so a key must be assigned before the row is saved to this NotNull
        /// column.
        /// </summary>
        [PrimaryKey, NotNull,JsonProperty("PropUUID")]
        public Guid? UUID { get; set; } = null;

        private string imgUrl;

        public int? Id { get; set; }
        public byte[] PhotoBinary { get; set; }
        public string ImageUrl { get => imgUrl; set => imgUrl = value; }

        [Ignore]
        public bool IsRestrictedAccess { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The setter raises a change for this property through SetObservableProperty and then
        /// always raises one for EditPropertyNotVisible. That second notice comes even when the
        /// value did not change, so bindings to the inverse stay in step.
        /// </summary>
        [Ignore, JsonIgnore]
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
        [JsonIgnore, Ignore]
        public bool EditPropertyNotVisible { get { return !_editPropertyVisible; } }


        [JsonIgnore]
        private bool _editPropertyVisible = false;
        [JsonIgnore]
        private ImageSource image;
        /// <summary>
        /// Precedence: PhotoBinary bytes first, then the file that ImageService.GetFromDisk returns
        /// for ImageUrl, then placeholderproperty.png. Each read of the bytes opens a new
        /// MemoryStream over them.
        /// </summary>
        [Ignore, JsonIgnore]
        public ImageSource Image
        {
            get
            {
                if (PhotoBinary != null)
                {

                    return ImageSource.FromStream(() =>
                    {
                        return new System.IO.MemoryStream(PhotoBinary);

                    });
                }
                else if (!string.IsNullOrWhiteSpace(ImageUrl))
                {
                    var returned = ImageService.GetFromDisk(ImageUrl);
                    if (returned != null)
                        return returned;
                }
                return ImageSource.FromFile("placeholderproperty.png");
            }
            set => image = value;
        }

        string address;
        /// <summary>
        /// Only the read value changes: "1 High St, Town" reads as "1 High St," and "Town" on
        /// separate lines. The field keeps the commas with spaces. Anything that reads this getter,
        /// such as JSON serialization, gets the split form.
        /// </summary>
        public string Address { get => address?.Replace(", ", "," + System.Environment.NewLine);  set => address = value; }
        public string Furnishings { get; set; }

        public int Beds { get; set; }
        public int Bathrooms { get; set; }
        public string PropertyType { get; set; }
        public DateTime? LastUpdated { get; set; }

        [Ignore]
        public List<PropertyContact> Contacts { get; set; }

        [Ignore]
        public List<PropertyReport> Reports { get; set; }

        [Ignore]
        public List<PropertyRooms> Rooms { get; set; }

        /// <summary>
        /// A case-insensitive "unfurnished" match picks unfurnished.png, so "Part Unfurnished"
        /// shows it; null, empty or any other text shows furnished.png.
        /// </summary>
        [JsonIgnore, Ignore]
        public ImageSource FurnishedImage
        {
            get
            {
                return !string.IsNullOrEmpty(Furnishings) && Furnishings.ToLower().Contains("unfurnished") ? "unfurnished.png" : "furnished.png";
               

            }
        }

        /// <summary>
        /// A null type maps to semidetached.png; any text not matched by the switch, such as
        /// "cottage", maps to detached.png.
        /// </summary>
        [JsonIgnore,Ignore]
        public ImageSource PropertyTypeImage
        {
            get
            {
                if(PropertyType!=null)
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
                return "semidetached.png";
                

            }
        }
        /// <summary>
        /// On a phone the column is 0 with span 2 on row 1; on other idioms it is column 1, span 1,
        /// row 0.
        /// </summary>
        [Ignore]
        public int PropertyListGridColumn
        {
            get
            {
                return Device.Idiom==TargetIdiom.Phone ? 0 : 1;
              
            }
        }

        [Ignore]
        public int PropertyListGridSpan
        {
            get
            {
                return Device.Idiom == TargetIdiom.Phone ? 2 : 1;

            }
        }

        [Ignore]
        public int PropertyListGridRow
        {
            get
            {
                return Device.Idiom == TargetIdiom.Phone ? 1 : 0;

            }
        }



        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged == null)
                return;

            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Sets the field and notifies only when the default equality comparer sees a change, so
        /// setting an equal value raises nothing.
        /// </summary>
        protected void SetObservableProperty<T>(ref T field, T value, [CallerMemberName]string propertyName = "")
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) { return; }

            field = value;
            OnPropertyChanged(propertyName);
        }

        public bool RequiresSync { get; set; }

    }
}
