/*
 * Code-behind for a check-in report page. The constructor sets up the list templates and binds the
 * page to the shared check-in view model. It also subscribes to MessagingCenter messages from
 * report view models that ask the page to focus an input, clear the search box or scroll. Typing
 * in the search box shows a suggestion list and broadcasts the text. Editors expand shortcut tags
 * from App.Shortcuts as the user types. A swipe-left or a matching pan on a row runs
 * ShowAllGoodCommand with that row's data.
 */
using LorreLio.Helpers;
using LorreLio.Models;
using LorreLio.ViewModels;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    public partial class Checkin : BaseContentPage
    {
        public Checkin()
        {
            InitializeComponent();
            LoadDataTemplate();
            RoomListView.ItemTemplate = new DataTemplate(CreateRoomItemCell);
            BindingContext = ViewModelLocator.CheckinViewModel;

            // Suggestion rows are black TextCells whose text binds to the item itself through the
            // "." path.
            DataTemplate dataTemplate = new DataTemplate(typeof(TextCell));
            dataTemplate.SetValue(TextCell.TextColorProperty, Color.Black);
            dataTemplate.SetBinding(TextCell.TextProperty, ".");

            listView.ItemTemplate = dataTemplate;
            Search.TextChanged += Search_TextChanged;
            listView.ItemSelected += ListView_ItemSelected;

            // Waiting 10 ms and then dispatching to the main thread runs the focus on the UI
            // thread after the message handler has yielded. The null check skips the call when the
            // entry is absent.
            MessagingCenter.Subscribe<BaseReportViewModel, bool>(this, Messages.FocusTextSupplier, async (sender, arg) =>
            {
                await Task.Delay(10);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (SupplierEntry != null)
                        SupplierEntry.Focus();
                });
            });

            MessagingCenter.Subscribe<BaseReportViewModel, bool>(this, Messages.FocusTextNotes, async (sender, arg) =>
            {
                await Task.Delay(10);
                Device.BeginInvokeOnMainThread(() =>
                {
                    if (NotesEntry != null)
                        NotesEntry.Focus();
                });
            });

            // Unlike the other focus messages, this one calls Focus directly, with no delay or
            // main-thread dispatch. The bool argument is ignored.
            MessagingCenter.Subscribe<BaseReportViewModel, bool>(this, Messages.FocusPicker, (sender, arg) =>
            {
                SignContact.Focus();
            });


            // Clearing the text raises Search_TextChanged, which hides the suggestion list and
            // sends an empty "UpdateSearch".
            MessagingCenter.Subscribe<BaseReportViewModel>(this, "ClearSearchInput", (sender) =>
            {
                Device.BeginInvokeOnMainThread(() =>
                {
                    Search.Text = string.Empty;
                });
            });

            MessagingCenter.Subscribe<BaseReportViewModel, int>(this, Messages.ScrollToPosition, async (sender, arg) =>
            {
                await Task.Delay(10);
                Device.BeginInvokeOnMainThread(() =>
                {

                    // Negative offsets are ignored. For example, 240 scrolls InspectionScroll to
                    // y=240 without animation, and the scroll is not awaited.
                    if (arg >= 0)
                    {
                        InspectionScroll.ScrollToAsync(0, arg, false);
                    }
                });
            });
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // The selection is broadcast first. Setting Search.Text afterwards raises
            // Search_TextChanged, which keeps the list visible and sends the chosen text again as
            // "UpdateSearch".
            MessagingCenter.Send(this, "SearchItemSelected", e.SelectedItem.ToString());
            Search.Text = e.SelectedItem.ToString();
        }

        private async void NotesEntry_Completed(object sender, EventArgs e)
        {
        }

        private void NotesEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Nothing is expanded when shortcuts are disabled, none are loaded, or the new text is
            // blank.
            if (!App.User.ShortcutsEnabled || App.Shortcuts == null || App.Shortcuts.Any() == false || string.IsNullOrWhiteSpace(e.NewTextValue))
                return;

            string updateText = e.NewTextValue;
            foreach (var item in App.Shortcuts)
            {
                // For a tag "ac" with text "air conditioning", both "ac  " (two spaces) and "ac. "
                // become "air conditioning ". The lookbehind stops a match inside a word such as
                // "vac  ". The escape makes regex characters in a tag match literally. Shortcuts
                // run in list order, so later ones see earlier expansions.
                updateText = Regex.Replace(updateText, @"(?<!\w)" + Regex.Escape("" + item.Tag) + "  ", m => item.Text + " ");
                updateText = Regex.Replace(updateText, @"(?<!\w)" + Regex.Escape("" + item.Tag) + @"\. ", m => item.Text + " ");
            }
            // Writing back only on a change means the re-raised TextChanged stops writing once no
            // pattern matches.
            if (NotesEntry.Text != updateText)
            {
                NotesEntry.Text = updateText;
            }
        }

        private void GridTemplate_SwipeLeft(object sender, EventArgs e)
        {
            // The row's item is the binding context two parents up from the grid. CanExecute is
            // checked with null, but Execute receives that item.
            if (sender is Abstracts.SwipeGestureGrid)
            {
                var gridTemplate = (Abstracts.SwipeGestureGrid)sender;
                if (gridTemplate.Parent != null
                    && gridTemplate.Parent.Parent != null
                    && gridTemplate.Parent.Parent.BindingContext != null)
                {
                    var vm = ViewModelLocator.CheckinViewModel;
                    if (vm != null && vm.ShowAllGoodCommand.CanExecute(null))
                    {
                        vm.ShowAllGoodCommand.Execute(gridTemplate.Parent.Parent.BindingContext);
                    }
                }
            }
        }

        private void P_PanUpdated(object sender, PanUpdatedEventArgs e)
        {
            // Only pan events with GestureId 8 on a Grid act. Every such PanUpdated event runs the
            // command, whatever its StatusType.
            if (e.GestureId == 8 && sender is Grid)
            {
                var gridTemplate = (Grid)sender;
                if (gridTemplate.Parent != null
                    && gridTemplate.Parent.Parent != null
                    && gridTemplate.Parent.Parent.BindingContext != null)
                {
                    var vm = ViewModelLocator.CheckinViewModel;
                    if (vm != null && vm.ShowAllGoodCommand.CanExecute(null))
                    {
                        vm.ShowAllGoodCommand.Execute(gridTemplate.Parent.Parent.BindingContext);
                    }
                }
            }
        }

        private void GridTemplate_SwipeRight(object sender, EventArgs e)
        {
        }


        private async void GridTemplate_Tapped(object sender, EventArgs e)
        {
            var grid = sender as Abstracts.SwipeGestureGrid;
            // A row left slid sideways is animated back to its resting place on tap.
            if (grid != null && grid.TranslationX != 0)
            {
                // After a 100 ms pause, the row slides back to zero offset over 100 ms.
                await Task.Delay(100);
                await grid.TranslateTo(0, 0, 100, Easing.SinIn);
            }
        }

        private async void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            if (entry != null)
            {
                // The suggestion list shows only while the box holds non-blank text. Every change,
                // including clearing, is sent as "UpdateSearch".
                listView.IsVisible = !string.IsNullOrWhiteSpace(entry.Text);
                MessagingCenter.Send<Checkin, string>(this, "UpdateSearch", entry.Text);
            }
        }

        /// <summary>
        /// This applies the same shortcut expansion as the notes entry to whichever Editor raised
        /// the event, writing the result back to that editor.
        /// </summary>
        private void C_TextChanged(object sender, TextChangedEventArgs e)
        {
            Editor entry = sender as Editor;
            if (entry == null || !App.User.ShortcutsEnabled || App.Shortcuts == null || App.Shortcuts.Any() == false || string.IsNullOrWhiteSpace(e.NewTextValue))
                return;

            string updateText = e.NewTextValue;
            foreach (var item in App.Shortcuts)
            {
                updateText = Regex.Replace(updateText, @"(?<!\w)" + Regex.Escape("" + item.Tag) + "  ", m => item.Text + " ");
                updateText = Regex.Replace(updateText, @"(?<!\w)" + Regex.Escape("" + item.Tag) + @"\. ", m => item.Text + " ");
            }

            if (entry.Text != updateText)
            {
                entry.Text = updateText;
            }
        }

        private void C_Focused(object sender, FocusEventArgs e)
        {
            var entry = sender as Editor;

            // The placeholder "SUMMARY COMMENT" is cleared on the first focus that finds it. The
            // handler then unsubscribes itself, so later focuses leave user text alone. While the
            // text differs, the handler stays attached.
            if (entry.Text == "SUMMARY COMMENT")
            {
                entry.Focused -= C_Focused;
                entry.Text = "";
            }
        }
    }
}
