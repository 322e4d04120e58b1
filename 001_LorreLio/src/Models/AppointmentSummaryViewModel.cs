/*
 * Joins an appointment with its property's summary into one bindable object for a list. The
 * constructor copies the times, types and a combined branch label from the appointment, and the
 * photo, image address, street address and property Guid from the summary. Read-only properties
 * then derive a display date string and a grid placement that depends on whether the device is a
 * phone. They also derive an image that falls back from stored bytes, to
 * ImageService.GetFromDisk's result, to a cached placeholder.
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
    public class AppointmentSummaryViewModel : BaseViewModel
    {
        private byte[] photoBinary;
        public AppointmentSummaryViewModel()
        {
        }

        /// <summary>
        /// Both arguments must be non-null, or the first member access throws. BranchName becomes
        /// group, colon, space, name: group "A" and name "B" give "A: B", and a null group
        /// concatenates as empty, giving ": B".
        /// </summary>
        public AppointmentSummaryViewModel(Appointment a, PropertySummaryViewModel p)
        {
            PropertyId = a.PropertyId;
            From = a.From;
            To = a.To;
            AppointmentType = a.AppointmentType;
            ReportType = a.ReportType;
            BranchName = a.BranchGroup + ": " + a.BranchName;

            PhotoBinary = p.PhotoBinary;
            ImageUrl = p.ImageUrl;
            Address = p.Address;
            PropUUID = p.PropUUID;

        }

        public Guid? PropUUID { get; set; }

        public int PropertyId { get; set; }

        public DateTime From { get; set; }

        public string DateTimeString
        {
            get
            {
                // Both parts use the current culture. The AM/PM designator is appended in lower
                // case, so a 14:30 start ends "- 2:30pm" where the culture has a PM designator;
                // with none, the text ends at the minutes.
                return From.ToString("dd MMMM yyyy - h:mm") + From.ToString("tt").ToLower();
            }
        }

        public DateTime To { get; set; }

        public string AppointmentType { get; set; }

        public string ReportType { get; set; }

        public string Address { get; set; }
        
        public string BranchName { get; set; }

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

        public ImageSource Image
        {
            get
            {
                // Each read of the stream source opens a new MemoryStream over the same bytes.
                // Setting ImageUrl raises no notice for Image; only the PhotoBinary setter does.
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

        public string ImageUrl { get; set; }

        public byte[] PhotoBinary
        {
            get { return photoBinary; }
            set
            {
                photoBinary = value;
                this.OnPropertyChanged("Image");
            }
        }

        private ImageSource _placeholderproperty { get; set; }

        public ImageSource PlaceholderProperty
        {
            get
            {
                if (_placeholderproperty == null)
                {
                    _placeholderproperty = ImageSource.FromFile("placeholderproperty.png");
                }

                return _placeholderproperty;
            }

        }

    }

}
