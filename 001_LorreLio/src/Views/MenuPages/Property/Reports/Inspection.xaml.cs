/*
 * Code-behind for an inspection page. The constructor builds the list templates, binds the page to
 * the shared inspection view model, and subscribes to MessagingCenter messages through which the
 * view model asks the page to focus inputs, clear the search box or scroll. Search text goes out
 * as "UpdateSearch" messages, and picking a suggestion sends "SearchItemSelected" and copies that
 * text back into the search box. Typing in the notes entry or in editors expands the user's
 * shortcuts in place, and swipes and taps on row grids either run a view model command or slide
 * the grid back.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorreLio.ViewModels;
using LorreLio.Views.MenuPages.Property;
using LorreLio.Models;
using LorreLio.Helpers;
using LorreLio.Views.Controls;
using LorreLio.Abstracts;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Inspection : BaseContentPage
    {
        public Inspection()
        {
            InitializeComponent();
            // ListView and listView are separate controls that differ only by case: the first gets
            // room cells, the second gets the plain text template built below.
            ListView.ItemTemplate = new DataTemplate(CreateRoomCell);
            PreviousInspectionsView.ItemTemplate = CreateInspectionGroupTemplate();
            BindingContext = ViewModelLocator.InspectionViewModel;

            var template = new DataTemplate(typeof(TextCell));
            template.SetValue(TextCell.TextColorProperty, Color.Black);
            // The "." path binds each item itself, so each suggestion shows as its own string in
            // black.
            template.SetBinding(TextCell.TextProperty, ".");
            listView.ItemTemplate = template;
            Search.TextChanged += Search_TextChanged;
            listView.ItemSelected += ListView_ItemSelected;
            // The bool payload is ignored, and focus is requested only after a 100 ms pause.
            MessagingCenter.Subscribe<BaseReportViewModel, bool>(this, Messages.FocusTextSupplier, async (sender, arg) =>
            {
                await Task.Delay(100);
                SupplierEntry.Focus();
            });
            MessagingCenter.Subscribe<BaseReportViewModel>(this, "ClearSearchInput", (sender) =>
            {
                // Setting Text raises Search_TextChanged, which hides the suggestion list and
                // sends an empty "UpdateSearch".
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    Search.Text = string.Empty;
                });
            });

            MessagingCenter.Subscribe<BaseReportViewModel, bool>(this, Messages.FocusTextNotes, async (sender, arg) =>
            {
                await Task.Delay(100);
                NotesEntry.Focus();
            });

            MessagingCenter.Subscribe<BaseReportViewModel, bool>(this, Messages.FocusPicker, (sender, arg) =>
            {
                SignContact.Focus();
            });

            MessagingCenter.Subscribe<BaseReportViewModel, int>(this, Messages.ScrollToPosition, async (sender, arg) =>
            {
                await Task.Delay(500);
                // The search block is found by its StyleId. If it sits below the requested offset it is
                // centred instead, otherwise the view scrolls to the offset itself.
                var item = InspectionScroll.Children.Where(x => x.StyleId == "SearchStackId").FirstOrDefault() as VisualElement;
                if(item != null)
                {
                    if(item.Y> arg)
                        await InspectionScroll.ScrollToAsync(item, ScrollToPosition.Center, false);
                    else 
                        await InspectionScroll.ScrollToAsync(0,arg,false);
                }
            });
        }

        async void NotesEntry_Completed(object sender, EventArgs e)
        {
        }


        void NotesEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (App.User.ShortcutsEnabled && App.Shortcuts != null && App.Shortcuts.Any() && !string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                var enteredText = e.NewTextValue;
                foreach (var shortcut in App.Shortcuts)
                {
                    // A tag is replaced only when no word character comes before it and it is
                    // followed by two spaces or by a period and a space; either ending collapses
                    // to one space. For example, with tag "hw", the text "see hw. now" becomes
                    // "see " + Text + " now". Regex.Escape makes punctuation in a tag match
                    // literally.
                    enteredText = Regex.Replace(enteredText, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + "  ", m => shortcut.Text + " ");
                    enteredText = Regex.Replace(enteredText, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + @"\. ", m => shortcut.Text + " ");
                }
                // Assigning Text raises this handler again; the comparison ends that round without
                // another write once nothing more changes.
                if (NotesEntry.Text != enteredText)
                {
                    NotesEntry.Text = enteredText;
                }
            }
        }

        void GridTemplate_SwipeLeft(object sender, EventArgs e)
        {
            if (sender is SwipeGestureGrid)
            {
                var grid = sender as SwipeGestureGrid;
                if (grid.Parent != null && grid.Parent.Parent != null && grid.Parent.Parent.BindingContext != null)
                {
                    var vm = ViewModelLocator.InspectionViewModel;
                    if (vm != null && vm.ShowAllGoodCommand.CanExecute(null))
                    {
                        // The row's data item is the grid's grandparent's binding context, and it
                        // is passed as the command parameter.
                        vm.ShowAllGoodCommand.Execute(grid.Parent.Parent.BindingContext);
                    }
                }
            }
        }

        void GridTemplate_SwipeRight(object sender, EventArgs e)
        {

        }

        async void GridTemplate_Tapped(object sender, EventArgs e)
        {
            var grid = sender as SwipeGestureGrid;
            if (grid != null)
            {
                // Only a grid that is offset sideways is moved back, easing to zero over 100 ms
                // after a 100 ms pause.
                if (grid.TranslationX != 0)
                {
                    await Task.Delay(100);
                    await grid.TranslateTo(0, 0, 100, Easing.SinIn);
                }
            }
        }

        void ListView_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Subscribers get the selection before the search box is updated; that update then
            // sends "UpdateSearch" with the same text.
            MessagingCenter.Send<Inspection, string>(this, "SearchItemSelected", e.SelectedItem.ToString());
            Search.Text = e.SelectedItem.ToString();
        }

        async void Search_TextChanged(object sender, TextChangedEventArgs e)
        {
            var entry = sender as Entry;
            if (entry != null)
            {
                // The suggestion list stays hidden for empty or whitespace-only text.
                listView.IsVisible = !string.IsNullOrWhiteSpace(entry.Text);
                await UpdateListView(entry.Text);
            }
        }

        Task UpdateListView(string text)
        {
            // No filtering happens here; the text is handed to subscribers and an already
            // completed task is returned.
            MessagingCenter.Send<Inspection, string>(this, "UpdateSearch", text);
            return Task.CompletedTask;
        }

        void C_TextChanged(object sender, TextChangedEventArgs e)
        {
            var editor = sender as Editor;
            // Uses the same shortcut expansion as the notes entry, applied to whichever Editor
            // raised the event.
            if (editor != null && App.User.ShortcutsEnabled && App.Shortcuts != null && App.Shortcuts.Any() && !string.IsNullOrWhiteSpace(e.NewTextValue))
            {
                var enteredText = e.NewTextValue;
                foreach (var shortcut in App.Shortcuts)
                {
                    enteredText = Regex.Replace(enteredText, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + "  ", m => shortcut.Text + " ");
                    enteredText = Regex.Replace(enteredText, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + @"\. ", m => shortcut.Text + " ");
                }
                if (editor.Text != enteredText)
                {
                    editor.Text = enteredText;
                }
            }
        }

        void C_Focused(object sender, FocusEventArgs e)
        {
            var summaryComment = sender as Editor;
            // The handler unsubscribes only after clearing the exact placeholder text, so later
            // focus never clears the user's own text.
            if (summaryComment.Text == "SUMMARY COMMENT")
            {
                summaryComment.Focused -= C_Focused;
                summaryComment.Text = "";
            }
        }
    }
}
