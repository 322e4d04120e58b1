/*
 * Code-behind for a wear-and-tear report page that binds to a shared view model and toggles the
 * home page's swipe gesture while the page is shown. Its text handlers announce every charge or
 * comment edit over MessagingCenter, and they expand typed shortcut tags into their full text.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LorreLio.ViewModels;
using LorreLio.Helpers;

namespace LorreLio.Views.MenuPages.Property.Reports.Types
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WearAndTear : BaseContentPage
    {
        public WearAndTear()
        {
            BindingContext = ViewModelLocator.WearAndTearViewModel;
            InitializeComponent();

            // MessagingCenter matches subscribers on the sender's declared type, so separate
            // subscriptions catch FocusPicker sent as the base type and as the derived view model.
            MessagingCenter.Subscribe<BaseReportViewModel, bool>(this, Messages.FocusPicker, (sender, arg) =>
            {
                SignContact.Focus();
            });
            
            MessagingCenter.Subscribe<WearAndTearViewModel, bool>(this, Messages.FocusPicker, (sender, arg) =>
            {
                SignContact.Focus();
            });
        }
        protected override void OnAppearing()
        {
            base.OnAppearing();
            // The home page swipe is turned off while this page is shown and restored in
            // OnDisappearing.
            ViewModelLocator.HomePage.IsGestureEnabled = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModelLocator.HomePage.IsGestureEnabled = true;
        }

        /// <summary>
        /// Boradcasts a message when one of the charge fields changes
        /// </summary>
        void E_ChargeChanged(object sender, TextChangedEventArgs e)
        {
            MessagingCenter.Send(this, Messages.ChargeAdded, true);
        }

        /// <summary>
        /// Convert tags to full text if enabled
        /// </summary>
        void E_TextChanged(object sender, TextChangedEventArgs e)
        {
            MessagingCenter.Send(this, Messages.ChargeAdded, true);

            var editor = sender as Editor;

            // Expansion is skipped on a non-Editor sender, with shortcuts off or empty, or on
            // blank text.
            if (editor == null || !App.User.ShortcutsEnabled || App.Shortcuts == null || !App.Shortcuts.Any() || String.IsNullOrWhiteSpace(e.NewTextValue))
            {
                return;
            }
            string text = e.NewTextValue;
            foreach (var shortcut in App.Shortcuts)
            {
                // A tag counts only when no word character precedes it and two spaces follow. For
                // example, with tag "ac", "see ac  " becomes the shortcut text plus one space.
                text = Regex.Replace(text, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + "  ", m => shortcut.Text + " ");
                text = Regex.Replace(text, @"(?<!\w)" + Regex.Escape("" + shortcut.Tag) + @"\. ", m => shortcut.Text + " ");
            }
            // Assigning Text raises TextChanged again, so it is only assigned when a replacement
            // changed something.
            if (editor.Text != text)
            {
                editor.Text = text;
            }
        }

        void T_Focused(object sender, FocusEventArgs e)
        {
            var editor = sender as Editor;
            // The prompt text is cleared on first focus, then the handler unhooks itself so later
            // focus keeps user text.
            if (editor.Text == "ADDITIONAL COMMENTS")
            {
                editor.Focused -= T_Focused;
                editor.Text = "";
            }
        }
    }
}
