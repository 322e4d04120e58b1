/*
 * Maps each Pages value to the Page exposed by the matching ViewModelLocator member, so callers
 * get a page from an enum value instead of referencing the locator directly. Any value without a
 * case falls through the switch and raises ArgumentException.
 */
using System;

using Xamarin.Forms;

using LorreLio.Interfaces;

namespace LorreLio.AppServices
{
    public class PageFactory : IPageFactory
    {
        public Page GetPage(Pages page)
        {
            switch (page)
            {
                case Pages.Home:
                    return ViewModelLocator.HomePage;
                case Pages.Dashboard:
                    return ViewModelLocator.Dashboard;
                case Pages.Login:
                    return ViewModelLocator.Login;
                case Pages.Profile:
                    return ViewModelLocator.Profile;
                case Pages.PropertyDetails:
                    return ViewModelLocator.ViewProperty;
                case Pages.AddProperty:
                    return ViewModelLocator.AddProperty;
                // EditProperty returns the same ViewModelLocator.AddProperty page as AddProperty,
                // so both values lead to one page.
                case Pages.EditProperty:
                    return ViewModelLocator.AddProperty;
                case Pages.AddRoom:
                    return ViewModelLocator.AddRoomPage;
                case Pages.EditRoom:
                    return ViewModelLocator.EditRoom;
                case Pages.Settings:
                    return ViewModelLocator.SettingsPage;
                case Pages.AddContact:
                    return ViewModelLocator.AddContact;
                case Pages.EditContact:
                    return ViewModelLocator.EditContact;
                case Pages.CheckIn:
                    return ViewModelLocator.Checkin;
                case Pages.CheckOut:
                    return ViewModelLocator.Checkout;
                case Pages.Inspection:
                    return ViewModelLocator.Inspection;
                case Pages.WearAndTear:
                    return ViewModelLocator.WearAndTear;
                case Pages.ReportPage:
                    return ViewModelLocator.ReportPage;
                case Pages.Shortcuts:
                    return ViewModelLocator.ShortcutsPage;
                case Pages.WearAndTearImages:
                    return ViewModelLocator.WearAndTearImages;
                case Pages.EmailReportPage:
                    return ViewModelLocator.EmailReportPage;
            }

            // Reached only when no case matched, for example an integer cast to Pages that is not
            // one of the listed names; the message includes that value.
            throw new ArgumentException($"Unknown page type {page}");
        }
    }
}
