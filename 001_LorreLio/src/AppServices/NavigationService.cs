/*
 * Adapts INavigationService onto a swappable Xamarin.Forms INavigation: every stack read, push,
 * pop and removal is forwarded unchanged to Navi at the moment of the call. A caller holding this
 * one instance therefore follows whichever navigation Navi holds when it calls. Alerts go
 * separately to myPage, which is set independently of Navi.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace LorreLio.AppServices
{
    /// <summary>
    /// Forwards every call to Navi, the navigation of the page App last assigned; alerts are
    /// shown on myPage. Both must be set before use.
    /// </summary>
    public class NavigationService : Interfaces.INavigationService
    {
        public INavigation Navi { get; set; }
        public Page myPage { get; set; }

        /// <summary>
        /// Read from Navi on each access, so after Navi is reassigned these lists show the new
        /// stack; while Navi is null they throw NullReferenceException.
        /// </summary>
        public IReadOnlyList<Page> ModalStack => Navi.ModalStack;
        public IReadOnlyList<Page> NavigationStack => Navi.NavigationStack;

        public void InsertPageBefore(Page page, Page before) => Navi.InsertPageBefore(page, before);
        public void RemovePage(Page page) => Navi.RemovePage(page);

        public Task<Page> PopAsync() => Navi.PopAsync();
        public Task<Page> PopAsync(bool animated) => Navi.PopAsync(animated);
        public Task<Page> PopModalAsync() => Navi.PopModalAsync();
        public Task<Page> PopModalAsync(bool animated) => Navi.PopModalAsync(animated);
        public Task PopToRootAsync() => Navi.PopToRootAsync();
        public Task PopToRootAsync(bool animated) => Navi.PopToRootAsync(animated);
        public Task PushAsync(Page page) => Navi.PushAsync(page);
        public Task PushAsync(Page page, bool animated) => Navi.PushAsync(page, animated);
        public Task PushModalAsync(Page page) => Navi.PushModalAsync(page);
        public Task PushModalAsync(Page page, bool animated) => Navi.PushModalAsync(page, animated);

        /// <summary>
        /// Resolves true when the accept button is pressed and false for cancel.
        /// </summary>
        public Task<bool> DisplayAlert(string title, string message, string accept = "ok", string cancel = "Cancel")
            => myPage.DisplayAlert(title, message, accept, cancel);

        public Task DisplayOkAlert(string title, string message, string accept = "ok")
            => myPage.DisplayAlert(title, message, accept);
    }
}
