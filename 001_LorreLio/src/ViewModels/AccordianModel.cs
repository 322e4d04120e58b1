/*
 * View model for one collapsible section: a toggle command flips its open state and swaps the
 * arrow icon, and an image command picks a photo, saves it to disk as the user's header image and
 * shows it. Bindings learn of changes only through explicit OnPropertyChanged calls, because the
 * auto-properties raise nothing themselves. GetImage guards against repeated taps with a lock that
 * its finally block releases.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorreLio.ViewModels
{
    public class AccordianModel : BaseViewModel
    {
        public AccordianModel()
        {
            this.OpenCloseToggle = "ic_keyboard_arrow_down_black_24dp.png";

            //Image
            UploadedImage = "placeholderproperty.png";
            // Starts collapsed, which matches the down arrow set above.
            this.OpenCloseVisible = false;
        }

        public ImageSource OpenCloseToggle { get; set; }

        public bool OpenCloseVisible { get; set; }

        public System.Windows.Input.ICommand ToggleVisibleCommand { get => new Command(ToggleVisible); }

        public System.Windows.Input.ICommand GetImageCommand { get => new Command(async () => await this.GetImage()); }

        public string Header { get; set; }

        public string Content { get; set; }

        public string ContentPlaceholder { get; set; }

        public ImageSource UploadedImage { get; set; }

        public bool HasUpload { get; set; }

        public bool HasCheckbox { get; set; }

        public string CheckBoxDescription { get; set; }

        public View MainView { get; set; }

        private void ToggleVisible()
        {
            OpenCloseVisible = !OpenCloseVisible;

            OpenCloseToggle = OpenCloseVisible ? "ic_keyboard_arrow_up_black_24dp.png" : "ic_keyboard_arrow_down_black_24dp.png";
            // Both notifications are needed because the setters are silent; without them the view
            // keeps the old icon and visibility.
            this.OnPropertyChanged("OpenCloseToggle");
            this.OnPropertyChanged("OpenCloseVisible");
        }

        /// <summary>
        /// Lets outside code that assigned Content or UploadedImage directly push those values to
        /// the view, since their setters raise nothing.
        /// </summary>
        public void PropertiesChanged()
        {
            this.OnPropertyChanged("Content");
            this.OnPropertyChanged("UploadedImage");
        }

        private async Task GetImage() {
            // A second tap while a pick is still running returns at once instead of opening
            // another picker.
            if (!this.AcquireTapLock()) { return;  }
            try
            {
            var img = await Helpers.ImageHelper.GetPhoto(true, true, false);

            // A null result or null bytes leaves the current image and HeaderUrl untouched.
            if (null != img?.bytes) {
                // remove current image
                if (string.IsNullOrWhiteSpace(App.User.HeaderUrl) == false)
                {
                    Service.ImageService.RemoveFromDisk(App.User.HeaderUrl);
                }

                try
                {
                    Service.ImageService.SaveToDisk("UserHeaderImage", img.bytes);
                    App.User.HeaderUrl = "UserHeaderImage";

                    // set image source
                    this.UploadedImage = img?.ImgSource ?? this.UploadedImage;
                    this.OnPropertyChanged("UploadedImage");
                }
                catch (Exception)
                {
                    App.Dialogs.Alert("Error loading header image", "LorreLio", "OK");
                }
            }
            }
            finally
            {
            // Reached on every path after the lock was taken, including a cancelled photo, a
            // failed save and an exception from GetPhoto or RemoveFromDisk, so the next tap can run.
            this.ReleaseTapLock();
            }
        }
    }
}
