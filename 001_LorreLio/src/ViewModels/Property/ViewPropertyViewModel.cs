/*
 * Shows one property picked on the dashboard. The DashBoardItemClicked handler stores the
 * property, splits its address into a page title and sub-heading, and rebroadcasts it as
 * SubNavTabClicked. A later SubNavTabClicked from the ViewProperty page repeats that rebroadcast,
 * so the sub-tabs receive the current property. Tapping the header opens the add-property page and
 * sends the property for editing.
 */
using System.Windows.Input;
using Xamarin.Forms;
using LorreLio.Helpers;
using LorreLio.Models;
using LorreLio.Interfaces;

namespace LorreLio.ViewModels.Property
{
	public class ViewPropertyViewModel : BaseViewModel, IViewModel
    {
        public LorreLio.Models.Property ThisProperty { get; set; }

        public override ICommand HeaderTitleTapCommand
        {
            get { return new Command(TitleTap); }
        }

        private async void TitleTap(object obj)
        {
            await Navi.PushPage(PageFac.GetPage(Pages.AddProperty));
            // Sent only after the push has completed, carrying the property this page shows.
            MessagingCenter.Send(this, Messages.EditProperty, ThisProperty);
        }

        public ViewPropertyViewModel(IAppNavigation _app, IPageFactory _page, IRestService _rest)
        {
            Navi = _app;
            PageFac = _page;

            BackButtonVisible = true;
            MenuButtonVisible = false;
            SaveButtonVisible = false;

            RegisterMessaging();
        }

        public void RegisterMessaging()
        {
            MessagingCenter.Subscribe<DashboardViewModel, LorreLio.Models.Property>(this, Messages.DashBoardItemClicked, (sender, arg) =>
            {
                ThisProperty = arg;

                if (arg != null && arg.Address != null && arg.Address.Contains(","))
                {
                    // Splits at the first comma: "A, B\nC" gives title "A" and, on tablets,
                    // sub-heading " BC", while phones get an empty sub-heading.
                    PageTitle = arg.Address.Substring(0, arg.Address.IndexOf(","));
                    SubHeading = Device.Idiom == TargetIdiom.Phone ? "" : ThisProperty.Address.Substring(ThisProperty.Address.IndexOf(",") + 1).Replace("\n", "");
                }
                else
                {
                    PageTitle = arg.Address;
                    SubHeading = "";
                }

                OnPropertyChanged("PageTitle");
                OnPropertyChanged("SubHeading");
                OnPropertyChanged("ShowSubHeading");

                MessagingCenter.Send(this, Messages.SubNavTabClicked, ThisProperty);
            });

            // Handle clicking subnavtab
            MessagingCenter.Subscribe<LorreLio.Views.MenuPages.Property.ViewProperty, bool>(this, Messages.SubNavTabClicked, (sender, arg) =>
            {
                // The incoming bool is ignored; since this subscription is keyed on the
                // ViewProperty sender and a bool argument, this view model's own resend does not
                // trigger it again.
                MessagingCenter.Send(this, Messages.SubNavTabClicked, ThisProperty);
            });
        }
	}
}
