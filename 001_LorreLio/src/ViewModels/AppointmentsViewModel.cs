/*
 * Lists the user's upcoming appointments for a date range chosen in a picker, and starts a report
 * for one of them. Setting RangePickerIndex, or receiving the appeared message, reloads all local
 * appointments from the appointment service and filters them into Items. Before starting a report,
 * the code shows a loading dialog and waits until the appointment's property is present in App's
 * shared list and not still syncing. It then sends messages that carry the property and choose the
 * report tab.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using LorreLio.Helpers;
using LorreLio.Interfaces.AppServices;
using LorreLio.Models;
using Xamarin.Forms;
using LorreLio.Views;

namespace LorreLio.ViewModels
{
    public class AppointmentsViewModel : BaseViewModel, Interfaces.IViewModel
    {
        private IAppointmentService appointmentService { get; set; }
        private ISyncService Sync { get; set; }

        public List<AppointmentSummaryViewModel> UnfilteredItems { get; set; }
        public List<AppointmentSummaryViewModel> Items { get; set; }

        public bool ShowNoAppointmentsMsg { get; set; }

        /// <summary>
        /// Index into availableDateRanges; the values 0, 1 and 2 match the cases in GetData.
        /// </summary>
        private int rangePickerIndex = 0;
        private List<string> availableDateRanges = new List<string>()
        {
            "Today",
            "This week",
            "Next 2 weeks"
        };

        /// <summary>
        /// A new Command is built on each read, and any parameter that is not an
        /// AppointmentSummaryViewModel is ignored.
        /// </summary>
        public ICommand StartReportCommand => new Command((parameter) =>
        {
            if (parameter is AppointmentSummaryViewModel view)
                StartReport(view);
        });

        public AppointmentsViewModel(IAppointmentService _appointmentService, ISyncService _sync)
        {
            appointmentService = _appointmentService;
            Sync = _sync;
            BackButtonVisible = false;
            MenuButtonVisible = true;
            SaveButtonVisible = false;
            PageTitle = "My Appointments";
            SubHeaderTitle = "  ";
            OnPropertyChanged(nameof(PageTitle));
            OnPropertyChanged(nameof(RangePickerIndex));
            OnPropertyChanged(nameof(Items));
            RegisterMessaging();
        }

        public int RangePickerIndex
        {
            get { return rangePickerIndex; }
            set
            {
                rangePickerIndex = value;
                OnPropertyChanged(nameof(RangePickerIndex));
                // Every assignment, even of the same index, reloads the appointments from the
                // service and filters them again.
                GetData(value);
            }
        }

        public void GetData(int selectedIndex)
        {
            // Stays at the current time for any index other than 0 to 2, so only appointments from
            // midnight up to now pass the filter.
            DateTime cutoff = System.DateTime.Now;
            DateTime today = DateTime.Now.Date;
            switch (selectedIndex)
            {
                case 0:
                    // The last tick of today, so index 0 keeps the appointments later today.
                    cutoff = today.AddDays(1).AddTicks(-1);
                    break;
                case 1:
                    // Steps back to Sunday, then forward 8 days. On a Wednesday it goes back 3
                    // days to Sunday, which gives the Monday after next Sunday at midnight, so the
                    // following Sunday is the last day kept.
                    cutoff = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek).AddDays(8);
                    break;
                case 2:
                    // Uses the same base Sunday plus 18 days, which is the Thursday two weeks
                    // after that Sunday, at midnight.
                    cutoff = DateTime.Today.AddDays(-(int)DateTime.Today.DayOfWeek).AddDays(18);
                    break;
            }
            UnfilteredItems = appointmentService.GetLocalAppointmentsWithPropertyData();
            // The lower bound is today's midnight, so past days are dropped, and the results are
            // sorted by start time.
            Items = UnfilteredItems.Where(a => a.From < cutoff && a.From > today).OrderBy(d => d.From).ToList();
            OnPropertyChanged(nameof(Items));
            OnPropertyChanged(nameof(ShowNoAppointmentsMsg));
            // Items is a fresh list here, so an empty filter result sets the flag. The
            // notification after this assignment is the one that carries the new value.
            ShowNoAppointmentsMsg = !Items.Any();
            OnPropertyChanged(nameof(ShowNoAppointmentsMsg));
        }

        public List<string> AvailableDateRanges
        {
            get { return availableDateRanges; }
        }

        public void RegisterMessaging()
        {
           // Only messages sent by an AppointmentsViewModel are received; each appearance reloads
           // the range the picker shows.
           MessagingCenter.Subscribe<AppointmentsViewModel, bool>(this, Messages.AppointmentsAppeared, (sender, arg) =>
           {
               GetData(RangePickerIndex);
           });
        }

        async void StartReport(AppointmentSummaryViewModel view)
        {
            Models.Property prop = App.YourProperties?.FirstOrDefault(c => c.UUID == view.PropUUID);
            // Waits when the property is not loaded yet or is still in the local sync list.
            if (prop == null || (App.PropertiesSyncingLocally != null && App.PropertiesSyncingLocally.Contains(view.PropUUID.Value)))
            {
                App.Dialogs.ShowLoading("Syncing property - please wait...");
                var operation = true;
                if (prop != null)
                {
                    // Local changes are pushed before the fetch only when a local copy exists.
                    await Sync.SyncToAPI(view.PropUUID);
                }
                await Sync.GetFromAPI(new List<Guid> { view.PropUUID.Value });
                var i = 0;
                // Polls once a second. Because i reaches 11 before the break, there are at most
                // ten one-second waits, and the loop ends early once the property is loaded and no
                // longer syncing.
                while (operation)
                {
                    i++;
                    if (i > 10)
                        break;
                    await Task.Delay(1000);
                    prop = App.YourProperties?.Where(p => p.UUID == view.PropUUID).FirstOrDefault();
                    if (prop != null)
                    {
                        if (App.PropertiesSyncingLocally == null || !App.PropertiesSyncingLocally.Contains(view.PropUUID.Value))
                        {
                            operation = false;
                        }
                    }
                    // Set again on each pass, so the property stays marked as the one to sync
                    // first while waiting.
                    App.PriorityTosync = view.PropUUID;
                }
                App.Dialogs.HideLoading();
            }
            // Reading the property runs its getter before the messages below are sent.
            _ = ViewModelLocator.CreateReportViewModel;
            // The reports list publishes every finished report and runs the wear-and-tear flow, so it
            // must exist to hear the hand-off.
            _ = ViewModelLocator.ReportsViewModel;
            MessagingCenter.Send(this, Messages.PropertyUpdated, prop);
            // Any other appointment type sends only the property message and picks no tab.
            switch (view.AppointmentType)
            {
                case "CheckIn":
                    MessagingCenter.Send(this, Messages.SubNavTabClickedCheckin, true);
                    break;
                case "Inspection":
                    MessagingCenter.Send(this, Messages.SubNavTabClickedInspection, true);
                    break;
                case "CheckOut":
                    MessagingCenter.Send(this, Messages.SubNavTabClickedCheckout, true);
                    break;
                case "WearTear":
                    MessagingCenter.Send(this, Messages.SubNavTabClickedWearAndTear, true);
                    break;
                default:
                    break;
            }
        }
    }
}
