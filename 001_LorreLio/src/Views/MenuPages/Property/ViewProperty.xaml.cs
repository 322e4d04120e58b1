/*
 * Shows one property's sub-views in ContentViewer by swapping in the shared Rooms, Reports or
 * Contacts view from ViewModelLocator, and restyles the tab bar so the selected tab is disabled
 * and highlighted. init resets the page to the Rooms tab, or to Reports alone with the tab bar
 * hidden when App.ViewingRestrictedAccessProperty is set. It reruns whenever a DashboardViewModel
 * sends DashBoardItemClicked. Every tab handler sends SubNavTabClicked, and Tab4 opens an action
 * sheet and sends one message for each report type instead of swapping content.
 */
using System;

using LorreLio.ViewModels;
using Xamarin.Forms;

namespace LorreLio.Views.MenuPages.Property
{
	public partial class ViewProperty : BaseContentPage
	{
		public ViewProperty()
		{
            this.BindingContext = ViewModelLocator.ViewPropertyViewModel;

			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

            // init must come after InitializeComponent, because it uses named XAML elements such
            // as ContentViewer and BtnStack that are only created there.
            init();

            // The Property sent with the message is ignored, and init reads only the App flag, so
            // each dashboard click resets the page to its first tab.
            MessagingCenter.Subscribe<DashboardViewModel, Models.Property>(this, Helpers.Messages.DashBoardItemClicked, (sender, arg) =>
            {
                init();
            });
		}

        void init()
        {
            // The views are shared locator instances, so clearing first keeps exactly one child in
            // ContentViewer instead of stacking views.
            ContentViewer.Children.Clear();

            if (App.ViewingRestrictedAccessProperty)
            {
                // In restricted mode the tab bar is hidden, so Reports is the only view the user
                // can reach.
                BtnStack.IsVisible = false;
                ContentViewer.Children.Add(ViewModelLocator.Reports);
            }
            else
            {
                BtnStack.IsVisible = true;
                ContentViewer.Children.Add(ViewModelLocator.Rooms);

                // The current tab's button is disabled so tapping it again does nothing, while the
                // other three stay enabled.
                RoomsBtn.IsEnabled = false;
                ReportsBtn.IsEnabled = true;
                ContactsBtn.IsEnabled = true;
                CreateBtn.IsEnabled = true;

                // The selected tab gets one colour set for its icon, background and text, and the
                // others share a muted set. Tab2 and Tab3 repeat this pattern for their own tabs,
                // so a colour change must be made in all three places.
                RoomsIcon.Foreground = Xamarin.Forms.Color.FromHex("#1071AD");
                ReportsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");
                ContactsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");
                CreateReportsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");

                RoomsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#f8f8f8");
                RoomsBtn.TextColor = Xamarin.Forms.Color.FromHex("#39a5e7");

                ReportsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
                ReportsBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");

                ContactsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
                ContactsBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");

                CreateStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
                CreateBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");
            }
        }

		public void Tab1(object sender, EventArgs e)
		{
            // Tab1 reuses init rather than repeating the Rooms styling.
            init();
            MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClicked, true);
		}

		public void Tab2(object sender, EventArgs e)
		{
            // Unlike init, this does not check the restricted flag, which is safe only while the
            // hidden BtnStack keeps this button out of reach.
            ContentViewer.Children.Clear();
            ContentViewer.Children.Add(ViewModelLocator.Reports);

            RoomsBtn.IsEnabled = true;
            ReportsBtn.IsEnabled = false;
            ContactsBtn.IsEnabled = true;
            CreateBtn.IsEnabled = true;

			RoomsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
			RoomsBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");
			RoomsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");

            ReportsIcon.Foreground = Xamarin.Forms.Color.FromHex("#1071AD");
			ReportsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#f8f8f8");
			ReportsBtn.TextColor = Xamarin.Forms.Color.FromHex("#39a5e7");

            ContactsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");
			ContactsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
			ContactsBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");

			CreateReportsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");
			CreateStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
			CreateBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");

            MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClicked, true);
		}

		public void Tab3(object sender, EventArgs e)
		{
            ContentViewer.Children.Clear();
            ContentViewer.Children.Add(ViewModelLocator.Contacts);

            RoomsBtn.IsEnabled = true;
            ReportsBtn.IsEnabled = true;
            ContactsBtn.IsEnabled = false;
            CreateBtn.IsEnabled = true;

            RoomsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");
			RoomsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
			RoomsBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");

            ReportsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");
			ReportsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
			ReportsBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");

            ContactsIcon.Foreground = Xamarin.Forms.Color.FromHex("#1071AD");
            ContactsStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#f8f8f8");
			ContactsBtn.TextColor = Xamarin.Forms.Color.FromHex("#39a5e7");

			CreateReportsIcon.Foreground = Xamarin.Forms.Color.FromHex("#3A3A3A");
			CreateStack.BackgroundColor = Xamarin.Forms.Color.FromHex("#ECECEC");
			CreateBtn.TextColor = Xamarin.Forms.Color.FromHex("#a4a4a4");

            MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClicked, true);
		}
		
        public async void Tab4(object sender, EventArgs e)
		{
            // The property is only read, so that its view model exists before any of the report
            // messages below are sent.
            _ = ViewModelLocator.CreateReportViewModel;

			// SubNavTabClicked is sent before the sheet opens, so listeners are notified even if
			// the user then cancels.
			MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClicked, true);

            string[] buttons = null;

            // The Wear & Tear option appears only when the reports view model allows it.
            if (ViewModelLocator.ReportsViewModel.ShowWearReportButton)
            {
                buttons = new string[4] { "Check In", "Inspection", "Check Out", "Wear & Tear" };
            }
            else
            {
                buttons = new string[3] { "Check In", "Inspection", "Check Out" };
            }
			// The sheet returns the chosen label, so each case string must match its entry in
			// buttons exactly. Cancel or any other result matches no case and sends nothing.
			string action = await App.Dialogs.ActionSheetAsync("Create Report", "Cancel", null, null, buttons);
            switch (action)
            {
                case "Check In":
					MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClickedCheckin, true);
                    break;
                case "Inspection":
					MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClickedInspection, true);
                    break;
				case "Check Out":
					MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClickedCheckout, true);
                    break;
				case "Wear & Tear":
					MessagingCenter.Send<ViewProperty, bool>(this, Helpers.Messages.SubNavTabClickedWearAndTear, true);
                    break;
            }

		}
	}
}
