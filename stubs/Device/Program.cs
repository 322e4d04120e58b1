// Device stand-in: plays the phone that runs LorreLio's Android head. It gives the app its folder, points it at
// the server replacement, launches the MainLauncher activity as Android would, then takes the user's actions from
// standard input, one a line, and prints what the screen shows. See README "Start".
using System;
using System.IO;
using System.Linq;
using Android.App;
using Plugin.DeviceInfo;
using Xamarin.Forms;

namespace Device
{
    public static class Program
    {
        static readonly string Help = "actions: show | tap <text or name> | type <name or placeholder> <text> | enter <name> | pick <picker> <item>"
            + " | menu <title> | back | draw [pad] x,y x,y ... | pull [list] | network on|off | wait <text> | quit; a pending dialog takes the next line as its answer";

        public static int Main(string[] args)
        {
            string Setting(string flag, string variable, string fallback)
            {
                int i = Array.IndexOf(args, flag);
                return i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(variable) ?? fallback;
            }
            var data = Path.GetFullPath(Setting("--data", "LORRELIO_DATA", "device-data"));
            var api = Setting("--api", "LORRELIO_API_URL", "http://127.0.0.1:5080/");
            Directory.CreateDirectory(data);
            // The app's Personal folder (Environment.SpecialFolder.Personal on Linux follows XDG_DOCUMENTS_DIR).
            Environment.SetEnvironmentVariable("XDG_DOCUMENTS_DIR", data);
            LorreLio.App.ApiUrl = LorreLio.App.ApiUrlStaging = new Uri(api);
            LorreLio.Service.PCAService.baseUrl = new Uri(Setting("--lookup", "LORRELIO_LOOKUP_URL", api));

            var ui = new UiThread();
            System.Threading.SynchronizationContext.SetSynchronizationContext(ui);
            var launcher = typeof(LorreLio.Droid.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            ui.Post(() =>
            {
                var activity = (Activity)Activator.CreateInstance(launcher);
                activity.HostCreate(null);
                activity.HostStart();
                activity.HostResume();
            });
            bool ended = false;
            // Once the app is quiet, the page on screen is told it appears (Android's renderers do it when it comes on screen).
            void Settle() { ui.WaitQuiet(); ui.Post(Appear); ui.WaitQuiet(); }
            var reader = new System.Threading.Thread(() =>
            {
                Settle();
                Console.Write("> ");
                string line;
                while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
                {
                    var input = line;
                    ui.Post(() => Act(ui, input));
                    System.Threading.Thread.Sleep(50);
                    Settle();
                    Console.Write("> ");
                }
                ended = true;
                ui.Post(() => { });
            }) { IsBackground = true };
            reader.Start();
            ui.Run(TimeSpan.FromMilliseconds(300), () => ended);
            Console.WriteLine();
            return 0;
        }

        static Page shown;

        /// <summary>The page on screen (the top modal, else the detail's current page) appears; the one it replaced disappears.</summary>
        static void Appear()
        {
            var main = Application.Current?.MainPage;
            Page page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            // Only the innermost page is sent Appearing and Disappearing here. On a phone, the
            // containers around it (MasterDetailPage, NavigationPage, TabbedPage) are shown too
            // and get their own. The Detail is followed even while the side menu is open, so
            // opening or closing the menu sends nothing.
            for (var next = page; next != null; next = next switch { MasterDetailPage md => md.Detail, NavigationPage nav => nav.CurrentPage, TabbedPage t => t.CurrentPage, _ => null })
                page = next;
            if (page == shown) return;
            (shown as IPageController)?.SendDisappearing();
            shown = page;
            (page as IPageController)?.SendAppearing();
        }

        static void Act(UiThread ui, string line)
        {
            if (Stubs.DeviceInput.TryAnswer(line)) return;
            var parts = line.TrimStart().Split(' ', 2);
            // Typed text keeps its trailing spaces (a shortcut code expands on "code" and two spaces).
            string verb = parts[0].Trim().ToLowerInvariant(), rest = parts.Length > 1 ? (verb == "type" ? parts[1].TrimStart() : parts[1].Trim()) : "";
            var page = Screen.Top();
            Element Find(string what, Func<Element, bool> kind = null) =>
                Screen.Find(page, what, kind) ?? throw new ArgumentException($"nothing on the screen is '{what}'");
            try
            {
                switch (verb)
                {
                    case "": return;
                    case "show": Console.Write(Screen.Render()); return;
                    case "tap":
                        if (!Screen.Tap(Find(rest))) Console.WriteLine($"[nothing happens] {rest}");
                        return;
                    case "type":
                    case "enter":
                        var field = FindField(page, verb == "enter" ? rest : rest, verb == "type", out var text);
                        if (verb == "enter") { (field as Entry)?.SendCompleted(); (field as SearchBar)?.OnSearchButtonPressed(); return; }
                        switch (field) { case Entry e: e.Text = text; break; case Editor ed: ed.Text = text; break; case SearchBar sb: sb.Text = text; break; }
                        return;
                    case "pick":
                        Pick(page, rest);
                        return;
                    case "menu":
                        var home = (MasterDetailPage)Application.Current.MainPage;
                        home.IsPresented = true;
                        if (rest.Length > 0 && !Screen.Tap(Screen.Find(home.Master, rest) ?? throw new ArgumentException($"the menu has no '{rest}'")))
                            Console.WriteLine($"[nothing happens] {rest}");
                        return;
                    case "back":
                        // An open side menu (a DrawerLayout on Android) closes on Back before the page sees it.
                        if (Application.Current.MainPage is MasterDetailPage drawer && drawer.IsPresented && page == drawer.Master) { drawer.IsPresented = false; return; }
                        Android.Content.HostHooks.Current?.HostBackPressed();
                        return;
                    case "draw":
                        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
                        var pad = (SignaturePad.Forms.SignaturePadView)(words.Count > 0 && !words[0].Contains(',')
                            ? Find(words[0]) : Screen.Walk(page).Select(x => x.element).OfType<SignaturePad.Forms.SignaturePadView>().FirstOrDefault()
                            ?? throw new ArgumentException("no signature pad on the screen"));
                        pad.Draw(words.Where(w => w.Contains(',')).Select(w => w.Split(',')).Select(xy => new Point(double.Parse(xy[0]), double.Parse(xy[1]))));
                        return;
                    case "pull":
                        // A finger pulling a list down: its refresh starts (IsRefreshing, Refreshing, RefreshCommand).
                        var list = (ListView)(rest.Length > 0 ? Find(rest, e => e is ListView)
                            : Screen.Walk(page).Select(x => x.element).OfType<ListView>().FirstOrDefault(l => l.IsPullToRefreshEnabled)) ?? throw new ArgumentException("no list to pull on the screen");
                        if (list.IsPullToRefreshEnabled) ((IListViewController)list).SendRefreshing();
                        else Console.WriteLine("[nothing happens] pull");
                        return;
                    case "network":
                        // Only the reachability value the app reads changes. With the network off,
                        // requests to the server and lookup addresses still go out and get
                        // answers, whereas on a phone without a connection they would fail.
                        CrossDevice.Network.InternetReachability = rest == "off" ? NetworkReachability.NotReachable : NetworkReachability.Internet;
                        Console.WriteLine($"[network] {(rest == "off" ? "off" : "on")}");
                        return;
                    case "wait":
                        var until = DateTime.UtcNow.AddSeconds(30);
                        void Check()
                        {
                            if (Screen.Render().IndexOf(rest, StringComparison.OrdinalIgnoreCase) >= 0) return;
                            if (DateTime.UtcNow > until) { Console.WriteLine($"[timeout] {rest}"); return; }
                            System.Threading.Tasks.Task.Delay(100).ContinueWith(_ => ui.Post(Check));
                        }
                        Check();
                        return;
                    default: Console.WriteLine(Help); return;
                }
            }
            catch (ArgumentException e) { Console.WriteLine($"[?] {e.Message}"); }
        }

        /// <summary>`type` names the field by x:Name or placeholder (which may hold spaces), else by the caption above it: the longest start of the
        /// line that names a field on the screen is the field, the rest is the text.</summary>
        static Element FindField(Page page, string rest, bool withText, out string text)
        {
            bool IsField(Element e) => e is Entry || e is Editor || e is SearchBar;
            var words = rest.Split(' ');
            for (int pass = 0; pass < 2; pass++) // a field with neither: the caption (label) just above it names it
                for (int n = withText ? words.Length - 1 : words.Length; n > 0; n--)
                {
                    var key = string.Join(" ", words.Take(n));
                    var field = pass == 0 ? Screen.Find(page, key, IsField) : Screen.FieldAfter(page, key, IsField);
                    if (field != null) { text = string.Join(" ", words.Skip(n)); return field; }
                }
            throw new ArgumentException($"no field '{rest}' on the screen");
        }

        static void Pick(Page page, string rest)
        {
            var words = rest.Split(' ');
            for (int n = words.Length - 1; n > 0; n--)
            {
                var item = string.Join(" ", words.Skip(n));
                switch (Screen.Find(page, string.Join(" ", words.Take(n)), e => e is Picker || e is DatePicker))
                {
                    case Picker p:
                        var i = p.Items.ToList().FindIndex(s => string.Equals(s, item, StringComparison.OrdinalIgnoreCase));
                        if (i < 0) throw new ArgumentException($"'{item}' is not in the list: {string.Join(" | ", p.Items)}");
                        p.SelectedIndex = i;
                        return;
                    case DatePicker d:
                        d.Date = DateTime.Parse(item);
                        return;
                }
            }
            throw new ArgumentException($"no picker '{rest}' on the screen");
        }
    }
}
