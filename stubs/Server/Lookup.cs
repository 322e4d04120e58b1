// Stand-in for the LorreLio backend and the address-lookup service (not the real servers): the inventory
// catalogue read from the app's own Helpers/InventoryFilters.cs, the address book answering Find requests,
// and the HTML page a stored report is shown as.
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Http;
using Newtonsoft.Json.Linq;

namespace LorreLioServer
{
    static class Catalogue
    {
        /// <summary>
        /// One item per distinct name that InventoryFilters.GetFilter lists (in file order), its Group as
        /// GetGroupFromRoom gives for the room it first appears in, and a UUID made from the name (stable).
        /// </summary>
        public static List<JObject> Load(string inventoryFiltersFile)
        {
            var text = File.ReadAllText(inventoryFiltersFile);
            var at = Regex.Match(text, @"static\s+string\s+GetGroupFromRoom").Index;
            var groups = Regex.Matches(text[at..], @"case ""([^""]+)"":\s*return ""([^""]+)"";").ToDictionary(m => m.Groups[1].Value, m => m.Groups[2].Value);
            var other = Regex.Match(text[at..], @"default:\s*return ""([^""]+)"";").Groups[1].Value;
            string room = null;
            var items = new List<JObject>();
            foreach (var line in text[..at].Split('\n').Where(l => !l.TrimStart().StartsWith("//")))
            {
                var r = Regex.Match(line, @"room == ""([^""]+)""");
                if (r.Success) room = r.Groups[1].Value;
                else if (Regex.IsMatch(line, @"^\s*(\}\s*)?else\s*\{?\s*$")) room = null;
                foreach (Match m in Regex.Matches(line, @"list\.Add\(""([^""]*)""\)"))
                    if (!items.Any(i => (string)i["Name"] == m.Groups[1].Value))
                        items.Add(new JObject
                        {
                            ["UUID"] = new Guid(MD5.HashData(Encoding.UTF8.GetBytes("LorreLio inventory: " + m.Groups[1].Value))).ToString(),
                            ["PropertyRoomId"] = null, ["Name"] = m.Groups[1].Value,
                            ["Group"] = room != null && groups.TryGetValue(room, out var g) ? g : other,
                            ["Selected"] = false, ["ItemIsPresent"] = false, ["Archived"] = false, ["Add"] = false, ["Update"] = false,
                            ["Delete"] = false, ["SortOrder"] = items.Count, ["InventoryImages"] = new JArray(),
                        });
            }
            return items;
        }
    }

    sealed record Address(string Id, string Line1, string Town, string Postcode);

    static class AddressLookup
    {
        static string Norm(string s) => (s ?? "").ToUpperInvariant().Replace(" ", "");
        static JObject Item(Address a) => new() { ["Id"] = "A|" + a.Id, ["Type"] = "Address", ["Text"] = a.Line1, ["Highlight"] = "", ["Description"] = a.Town + " " + a.Postcode };

        /// <summary>Capture/Interactive/Find: always a JSON array (the app does not check for anything else).</summary>
        public static JArray Find(List<Address> book, string key, IQueryCollection q)
        {
            if (q["Key"] != key)
                return new JArray(new JObject { ["Error"] = "2", ["Description"] = "Unknown key", ["Cause"] = "The key you are using to access the service was not found.", ["Resolution"] = "Please check that the key is correct." });
            if (Norm(q["Countries"]) != "GB") return new JArray();
            string container = q["Container"], text = q["Text"];
            if (!string.IsNullOrEmpty(container))
                return new JArray(book.Where(a => "PC|" + a.Postcode == container || "A|" + a.Id == container).Select(Item));
            var norm = Norm(text);
            if (norm.Length == 0) return new JArray();
            var byCode = book.Where(a => Norm(a.Postcode).StartsWith(norm)).GroupBy(a => a.Postcode).ToList();
            if (byCode.Count > 0)
                return new JArray(byCode.Select(g => new JObject { ["Id"] = "PC|" + g.Key, ["Type"] = "Postcode", ["Text"] = g.Key, ["Highlight"] = $"0-{text.Trim().Length}", ["Description"] = $"{g.First().Town} - {g.Count()} Addresses" }));
            var words = text.ToUpperInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
            return new JArray(book.Where(a => words.All(w => $"{a.Line1} {a.Town} {a.Postcode}".ToUpperInvariant().Contains(w))).Take(10).Select(Item));
        }
    }

    static class ReportPage
    {
        static string H(JToken t) => WebUtility.HtmlEncode((string)t ?? "");
        static string Money(JToken t) => (double?)t is double d && d != 0 ? d.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture) : "";

        /// <summary>The stored report as a plain HTML page: property, rooms with each item's condition and photos, wear and tear, signatures.</summary>
        public static string Render(JObject prop, JObject report, Func<JToken, string> itemName)
        {
            var sb = new StringBuilder($"<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>{H(report["ReportName"])}</title></head><body>");
            sb.Append($"<h1>{H(report["ReportName"])}</h1><p>{H(report["ReportType"])} report, {H(report["Date"])}</p><p>{H(prop["Address"]).Replace("\n", "<br>")}</p>");
            var conditions = report["Inventory"].OfType<JObject>().Where(c => c.Value<bool?>("Archived") != true).ToList();
            foreach (var room in prop["Rooms"].OfType<JObject>().Where(r => r.Value<bool?>("Archived") != true))
            {
                var here = conditions.Where(c => (string)c["RoomId"] == (string)room["UUID"]).ToList();
                if (here.Count == 0) continue;
                sb.Append($"<h2>{H(room["Title"])}</h2><table border=\"1\"><tr><th>Item</th><th>Condition</th><th>Cleanliness</th><th>Notes</th><th>Photos</th></tr>");
                foreach (var c in here)
                    sb.Append($"<tr><td>{WebUtility.HtmlEncode(itemName(c["InventoryId"]))}</td><td>{H(c["Condition"])}</td><td>{H(c["Cleanliness"])}</td><td>{H(c["Notes"])}</td><td>")
                      .Append(string.Concat(c["PhotoUrls"].Select(p => $"<img src=\"{H(p["PhotoUrl"])}\" width=\"160\">"))).Append("</td></tr>");
                sb.Append("</table>");
            }
            if (report["WearAndTear"].Any())
            {
                // The line without an item is the report's summary: its cleaning charge, additional charge and comments.
                sb.Append("<h2>Wear and tear</h2><table border=\"1\"><tr><th>Item</th><th>From</th><th>To</th><th>Charge</th><th>Additional charge</th><th>Comments</th></tr>");
                foreach (var w in report["WearAndTear"])
                    sb.Append($"<tr><td>{WebUtility.HtmlEncode(Graph.Key(w, "InventoryId") == null ? "Cleaning and additional charges" : itemName(w["InventoryId"]))}</td><td>{H(w["ChangeFrom"])}</td><td>{H(w["ChangeTo"])}</td>")
                      .Append($"<td>{Money(w["Charge"])}</td><td>{Money(w["AdditionalCharge"])}</td><td>{H(w["AdditionalComments"])}</td></tr>");
                sb.Append("</table>");
            }
            sb.Append("<h2>Signatures</h2>");
            foreach (var url in report["Signatures"].Select(s => s["SignatureImagePhotoUrl"]).Prepend(report["Signature"]).Where(u => !string.IsNullOrEmpty((string)u)))
                sb.Append($"<img src=\"{H(url)}\" width=\"240\">");
            return sb.Append("</body></html>").ToString();
        }
    }
}
