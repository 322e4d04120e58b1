// Device stand-in: what the phone's screen shows and what a finger does on it. It walks the Xamarin.Forms
// element tree of the page on top (no renderer draws it), prints the visible elements, and finds the element a
// `tap`, `type` or `pick` names by its text, x:Name or placeholder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Device
{
    public static class Screen
    {
        /// <summary>Rows of list views met on the last walk: the cell's list, group and index.</summary>
        static readonly Dictionary<Cell, (ListView list, int group, int index)> rows = new Dictionary<Cell, (ListView, int, int)>();
        static readonly Dictionary<Element, string> names = new Dictionary<Element, string>();

        public static Page Top()
        {
            var main = Application.Current?.MainPage;
            if (main == null) return null;
            var modal = main.Navigation.ModalStack.LastOrDefault();
            return Current(modal ?? main);
        }

        static Page Current(Page page) => page switch
        {
            MasterDetailPage md => md.IsPresented ? md.Master : Current(md.Detail),
            NavigationPage nav => Current(nav.CurrentPage),
            TabbedPage tabs => Current(tabs.CurrentPage),
            _ => page
        };

        /// <summary>The visible elements of <paramref name="root"/> in order, with their depth.</summary>
        public static List<(Element element, int depth)> Walk(Element root)
        {
            var list = new List<(Element, int)>();
            Visit(root, 0, list);
            return list;
        }

        static void Visit(Element e, int depth, List<(Element, int)> list)
        {
            if (e is VisualElement v && !v.IsVisible) return;
            Name(e);
            list.Add((e, depth));
            if (e is ListView lv) { VisitRows(lv, depth + 1, list); return; }
            IEnumerable<Element> kids = e is ViewCell cell ? new Element[] { cell.View } : ((IElementController)e).LogicalChildren;
            foreach (var child in kids.Where(k => k != null).ToList()) Visit(child, depth + 1, list);
        }

        static void VisitRows(ListView lv, int depth, List<(Element, int)> list)
        {
            var items = ((ITemplatedItemsView<Cell>)lv).TemplatedItems;
            if (lv.HeaderElement != null) Visit(lv.HeaderElement, depth, list);
            if (lv.IsGroupingEnabled)
                for (int g = 0; g < items.Count; g++)
                {
                    var group = items.GetGroup(g);
                    if (group.HeaderContent != null) Row(lv, group.HeaderContent, g, -1, depth, list);
                    for (int i = 0; i < group.Count; i++) Row(lv, group[i], g, i, depth, list);
                }
            else
                for (int i = 0; i < items.Count; i++) Row(lv, items[i], 0, i, depth, list);
            if (lv.FooterElement != null) Visit(lv.FooterElement, depth, list);
        }

        static void Row(ListView lv, Cell cell, int group, int index, int depth, List<(Element, int)> list)
        {
            rows[cell] = (lv, group, index);
            Visit(cell, depth, list);
        }

        /// <summary>x:Name of an element, from the generated fields of the XAML class that holds it.</summary>
        static void Name(Element e)
        {
            foreach (var f in e.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
                if (typeof(Element).IsAssignableFrom(f.FieldType) && f.GetCustomAttribute<System.CodeDom.Compiler.GeneratedCodeAttribute>() != null
                    && f.GetValue(e) is Element named)
                    names[named] = f.Name;
        }

        static string NameOf(Element e) => names.TryGetValue(e, out var n) ? n : e.StyleId ?? e.AutomationId;

        public static string Text(Element e) => e switch
        {
            Label l => l.FormattedText != null ? string.Concat(l.FormattedText.Spans.Select(s => s.Text)) : l.Text,
            Button b => b.Text,
            Entry en => en.Text,
            Editor ed => ed.Text,
            SearchBar sb => sb.Text,
            TextCell tc => tc.Text,
            _ => null
        };

        /// <summary>What a user sees of an icon (a button without text, a tappable image): its image file's name.</summary>
        static string Icon(Element e) => ((e as Button)?.ImageSource ?? (e as ImageButton)?.Source ?? (e as Image)?.Source) is FileImageSource f ? f.File : null;

        /// <summary>The size of a picture shown from bytes (a photo), as its stream gives them.</summary>
        static long Photo(StreamImageSource s)
        {
            using var stream = s.Stream(System.Threading.CancellationToken.None).Result;
            var bytes = new System.IO.MemoryStream();
            stream?.CopyTo(bytes);
            return bytes.Length;
        }

        /// <summary>What a web view shows of an address: the page's text, loaded as the phone's browser engine would.</summary>
        static string Browse(UrlWebViewSource source)
        {
            if (source?.Url == null) return "";
            try
            {
                using var http = new System.Net.Http.HttpClient();
                var html = http.GetAsync(source.Url).Result.Content.ReadAsStringAsync().Result;
                var text = System.Text.RegularExpressions.Regex.Replace(html, @"<(title|script|style)[^>]*>.*?</\1>|<[^>]+>", " ", System.Text.RegularExpressions.RegexOptions.Singleline);
                return " | " + System.Text.RegularExpressions.Regex.Replace(System.Net.WebUtility.HtmlDecode(text), @"\s+", " ").Trim();
            }
            catch (Exception e) { return " | (the page did not load: " + e.GetBaseException().Message + ")"; }
        }

        /// <summary>One line for an element that shows something, or null.</summary>
        static string Describe(Element e)
        {
            string name = NameOf(e);
            switch (e)
            {
                case Label l: return string.IsNullOrEmpty(Text(l)) ? null : Text(l);
                case Button b: return $"({b.Text ?? name ?? Icon(b) ?? "button"}{(b.IsEnabled ? "" : ", disabled")})";
                case ImageButton ib: return $"({name ?? Icon(ib) ?? "image button"})";
                case Image im when im.Source is StreamImageSource photo: return $"[photo] {Photo(photo)} bytes";
                case Image im when im.GestureRecognizers.Count > 0: return $"({name ?? Icon(im)})";
                case LorreLio.Views.Controls.IconView iv when iv.GestureRecognizers.Count > 0: return $"({name ?? iv.Source})"; // a tappable icon drawn from its file
                case Entry en: return $"[entry {name} '{en.Placeholder}'] {(en.IsPassword && en.Text != null ? new string('*', en.Text.Length) : en.Text)}";
                case Editor ed: return $"[editor {name} '{ed.Placeholder}'] {ed.Text}";
                case SearchBar sb: return $"[search {name} '{sb.Placeholder}'] {sb.Text}";
                case Switch sw: return $"[switch {name}] {(sw.IsToggled ? "on" : "off")}";
                case CheckBox cb: return $"[checkbox {name}] {(cb.IsChecked ? "x" : " ")}";
                case Picker p: return $"[picker {name} '{p.Title}'] {p.SelectedItem?.ToString() ?? (p.SelectedIndex >= 0 && p.SelectedIndex < p.Items.Count ? p.Items[p.SelectedIndex] : "")} {{{string.Join("|", p.Items)}}}";
                case DatePicker dp: return $"[date {name}] {dp.Date:yyyy-MM-dd}";
                case ListView lv: return $"[list {name}]";
                case WebView wv: return $"[web] {(wv.Source as UrlWebViewSource)?.Url ?? (wv.Source as HtmlWebViewSource)?.Html}{Browse(wv.Source as UrlWebViewSource)}";
                case SignaturePad.Forms.SignaturePadView pad: return $"[signature {name}] {(pad.IsBlank ? "blank" : "signed")}";
                case Cell c when rows.ContainsKey(c): return c is TextCell tc ? "- " + tc.Text : "-";
                default: return null;
            }
        }

        public static string Render()
        {
            var page = Top();
            if (page == null) return "(no page)";
            rows.Clear();
            var sb = new StringBuilder($"== {page.Title ?? page.GetType().Name} ==\n");
            foreach (var (e, depth) in Walk(page))
            {
                var line = Describe(e);
                if (line != null) sb.Append(' ', Math.Min(depth, 12)).Append(line).Append('\n');
            }
            if (Application.Current.MainPage is MasterDetailPage md && !md.IsPresented && page.Navigation.ModalStack.Count == 0)
                sb.Append("menu: ").Append(string.Join(" | ", Walk(md.Master).Where(x => !(x.element is ListView)).Select(x => Describe(x.element)).Where(t => t != null && t != "-"))).Append('\n');
            return sb.ToString();
        }

        /// <summary>The element a user means by <paramref name="what"/>: its exact text or name first (buttons before other
        /// views when only the case differs), then text that contains it.</summary>
        public static Element Find(Element root, string what, Func<Element, bool> kind = null)
        {
            rows.Clear();
            // "CHARGE#2": the second element that "CHARGE" names (the rows of a list repeat their fields).
            var nth = System.Text.RegularExpressions.Regex.Match(what, @"^(.+)#(\d+)$");
            int skip = nth.Success ? int.Parse(nth.Groups[2].Value) - 1 : 0;
            if (nth.Success) what = nth.Groups[1].Value;
            var all = Walk(root).Select(x => x.element).Where(e => kind == null || kind(e)).ToList();
            // A check box without a name is "checkbox", as `show` prints it.
            bool Names(Element e, StringComparison c) => new[] { NameOf(e), Text(e), Icon(e), (e as Entry)?.Placeholder, (e as Editor)?.Placeholder, (e as Picker)?.Title, e is CheckBox ? "checkbox" : null }
                .Any(s => s != null && string.Equals(s.Trim(), what, c));
            return all.Where(e => Names(e, StringComparison.Ordinal)).Skip(skip).FirstOrDefault()
                ?? all.OrderBy(e => e is Button ? 0 : 1).Where(e => Names(e, StringComparison.OrdinalIgnoreCase)).Skip(skip).FirstOrDefault()
                ?? all.Where(e => Text(e)?.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0).Skip(skip).FirstOrDefault();
        }

        /// <summary>The first field after the label that reads <paramref name="caption"/>.</summary>
        public static Element FieldAfter(Element root, string caption, Func<Element, bool> isField)
        {
            var all = Walk(root).Select(x => x.element).ToList();
            var at = all.FindIndex(e => e is Label && string.Equals(Text(e)?.Trim(), caption, StringComparison.OrdinalIgnoreCase));
            return at < 0 ? null : all.Skip(at + 1).FirstOrDefault(isField);
        }

        /// <summary>What a finger does: a button clicks, a switch or check box toggles, a view with a tap gesture (or
        /// one of its parents) is tapped, and otherwise a list row is selected and tapped.</summary>
        public static bool Tap(Element e)
        {
            switch (e)
            {
                case Button b: b.SendClicked(); return true;
                case ImageButton ib: ib.SendClicked(); return true;
                case Switch sw: sw.IsToggled = !sw.IsToggled; return true;
                case CheckBox cb: cb.IsChecked = !cb.IsChecked; return true;
            }
            // A caption under a tappable icon (a label in the icon's grid column) is one target with it.
            if (e is Label caption && caption.GestureRecognizers.Count == 0 && caption.Parent is Grid grid && grid.Children.OfType<Image>()
                .FirstOrDefault(i => Grid.GetColumn(i) == Grid.GetColumn(caption) && i.GestureRecognizers.Any(g => g is TapGestureRecognizer)) is Image icon)
                e = icon;
            for (var p = e; p != null && !(p is Page); p = p.Parent)
            {
                if (p is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer tap)
                {
                    tap.SendTapped(view);
                    return true;
                }
                if (p is Cell cell && rows.TryGetValue(cell, out var row))
                {
                    row.list.NotifyRowTapped(row.group, row.index, cell);
                    return true;
                }
            }
            return false;
        }
    }
}
