/*
 * Runs the checkout report page, which takes its binding context and swipe command from the shared
 * checkout view model. View model messages move focus to the supplier, notes or sign-contact
 * controls, or scroll the inspection view. The text handlers expand the user's shortcuts as they
 * type in the notes entry and in editors. A left swipe on a row runs the all-good command for that
 * row's data.
 */
using LorreLio.Abstracts;
using LorreLio.Helpers;
using LorreLio.Models;
using LorreLio.Views.Controls;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace LorreLio.Views.MenuPages.Property.Reports
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Checkout : BaseContentPage
    {
        public Checkout()
        {
            InitializeComponent();
            LoadDataTemplate();
            BindingContext = ViewModelLocator.CheckOutViewModel;

            // assign messenger events(sender, filter, callback)
            MessagingCenter.Subscribe<ViewModels.BaseReportViewModel, bool>(this, Helpers.Messages.FocusTextSupplier, async (sender, arg) =>
            {
                SupplierEntry.Focus();
            });
            MessagingCenter.Subscribe<ViewModels.BaseReportViewModel, bool>(this, Helpers.Messages.FocusTextNotes, async (sender, arg) =>
            {
                NotesEntry.Focus();
            });
            MessagingCenter.Subscribe<ViewModels.BaseReportViewModel, bool>(this, Helpers.Messages.FocusPicker, (sender, arg) =>
            {
                SignContact.Focus();
            });
            // The message argument is the vertical offset. The horizontal offset stays at 0, and
            // the scroll is animated.
            MessagingCenter.Subscribe<ViewModels.BaseReportViewModel, int>(this, Helpers.Messages.ScrollToPosition, async (sender, arg) =>
            {
                await InspectionScroll.ScrollToAsync(0, arg, true);
            });
        }

        async void NotesEntry_Completed(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Expansion runs only when shortcuts are enabled, the shortcut list is non-empty and the
        /// new text has content.
        /// </summary>
        void NotesEntry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!App.User.ShortcutsEnabled) return;
            if (App.Shortcuts == null) return;
            if (!App.Shortcuts.Any()) return;
            if (string.IsNullOrWhiteSpace(e.NewTextValue)) return;

            var body = e.NewTextValue;

            // A tag is replaced by its text plus one space when the tag ends in two spaces or in
            // ". ". The tag must also have no word character before it. Example: with tag "ty" and
            // text "thank you", "ok ty  " becomes "ok thank you ", but "pty  " is left alone.
            foreach (var shortcut in App.Shortcuts)
            {
                body = Regex.Replace(body, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + "  ", m => shortcut.Text + " ");
                body = Regex.Replace(body, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + @"\. ", m => shortcut.Text + " ");
            }

            // Writing Text raises this handler again. The comparison makes that second pass end
            // without another assignment once nothing more is replaced.
            if (NotesEntry.Text != body)
            {
                NotesEntry.Text = body;
            }
        }


        private void GridTemplate_SwipeLeft(object sender, EventArgs e)
        {
            if (sender is SwipeGestureGrid)
            {
                var grid = (SwipeGestureGrid)sender;

                if (grid.Parent != null && grid.Parent.Parent != null && grid.Parent.Parent.BindingContext != null)
                {
                    var model = ViewModelLocator.CheckOutViewModel;
                    if (model != null && model.ShowAllGoodCommand.CanExecute(null))
                    {
                        // The binding context two parents above the grid is passed as the command
                        // parameter.
                        model.ShowAllGoodCommand.Execute(grid.Parent.Parent.BindingContext);
                    }
                }
            }
        }

        private void GridTemplate_SwipeRight(object sender, EventArgs e)
        {
        }

        async void GridTemplate_Tapped(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// This uses the same expansion as the notes handler, but for whichever Editor raised the
        /// event.
        /// </summary>
        void C_TextChanged(object sender, TextChangedEventArgs e)
        {
            var c = sender as Editor;
            if (c == null) return;
            if (!App.User.ShortcutsEnabled) return;
            if (App.Shortcuts == null) return;
            if (!App.Shortcuts.Any()) return;
            if (string.IsNullOrWhiteSpace(e.NewTextValue)) return;

            var body = e.NewTextValue;

            foreach (var shortcut in App.Shortcuts)
            {
                body = Regex.Replace(body, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + "  ", m => shortcut.Text + " ");
                body = Regex.Replace(body, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + @"\. ", m => shortcut.Text + " ");
            }

            if (c.Text != body)
            {
                c.Text = body;
            }
        }

        void C_Focused(object sender, FocusEventArgs e)
        {
            var c = sender as Editor;
            if (c.Text == "SUMMARY COMMENT")
            {
                // The handler unsubscribes so only the first focus clears the placeholder. Later
                // focus keeps the text, even if it matches again.
                c.Focused -= C_Focused;
                c.Text = "";
            }
        }
    }
}
