// Stand-in for the LorreLio backend (not the real server): the property graph the app exchanges through
// api/property/addv2 and getv2, kept as JSON and merged by UUID (children not sent are kept; Delete removes).
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace LorreLioServer
{
    /// <summary>One kind of row: its key, the data fields kept, parent values it inherits, and its child lists.</summary>
    sealed record Node(string Key, string[] Fields, (string Field, string From)[] Fill, (string List, string Kind)[] Children);

    static class Graph
    {
        static readonly string[] Flags = { "Archived", "Add", "Update", "Delete", "SortOrder" };
        static string[] F(params string[] f) => f.Concat(Flags).ToArray();
        static readonly (string, string)[] None = Array.Empty<(string, string)>();

        public static readonly Dictionary<string, Node> Kinds = new()
        {
            ["Property"] = new("PropUUID", F("ImageUrl", "Address", "Furnishings", "Beds", "Bathrooms", "PropertyType", "LastUpdated", "RequiresSync"),
                None, new[] { ("Contacts", "Contact"), ("Rooms", "Room"), ("Reports", "Report") }),
            ["Contact"] = new("UUID", F("PropertyUUID", "Name", "EmailAddress", "PhoneNumber", "Address", "ReportHeader", "PhotoUrl", "ContactType", "IsPrimaryContact"),
                new[] { ("PropertyUUID", "PropUUID") }, None),
            ["Room"] = new("UUID", F("PropertyUUID", "Title", "Type", "LastUpdated", "CheckInComplete", "CheckOutComplete"),
                new[] { ("PropertyUUID", "PropUUID") }, new[] { ("Inventory", "RoomItem") }),
            ["RoomItem"] = new("UUID", F("PropertyRoomId", "PropertyInventoryId", "LastUpdated"), new[] { ("PropertyRoomId", "UUID") }, None),
            ["Report"] = new("UUID", F("PropertyUUID", "ReportName", "Date", "ReportType", "Signature"),
                new[] { ("PropertyUUID", "PropUUID") }, new[] { ("Inventory", "Condition"), ("WearAndTear", "WearAndTear"), ("Signatures", "Signature") }),
            ["Condition"] = new("UUID", F("ReportId", "InventoryId", "RoomId", "PropertyUUID", "ReportType", "ExpiryDate", "Condition", "Cleanliness", "Notes", "Supplier", "IsPresent", "Group"),
                new[] { ("ReportId", "UUID"), ("PropertyUUID", "PropertyUUID"), ("ReportType", "ReportType") }, new[] { ("PhotoUrls", "Photo") }),
            ["Photo"] = new("UUID", F("InventoryId", "ReportId", "RoomId", "ReportType", "PhotoUrl"),
                new[] { ("InventoryId", "InventoryId"), ("ReportId", "ReportId"), ("RoomId", "RoomId"), ("ReportType", "ReportType") }, None),
            ["WearAndTear"] = new("UUID", F("InventoryId", "ReportId", "RoomId", "ChangeFrom", "ChangeTo", "HasCharge", "Charge", "AdditionalCharge", "AdditionalComments"),
                new[] { ("ReportId", "UUID") }, None),
            ["Signature"] = new("UUID", F("ContactId", "ReportId", "SignatureImagePhotoUrl"), new[] { ("ReportId", "UUID") }, None),
            // A user's own inventory items (api/property/addinventoryitems); photo bytes are dropped, URLs kept.
            ["Item"] = new("UUID", F("PropertyRoomId", "Name", "Group", "Selected", "Condition", "Cleanliness", "ItemIsPresent", "ExpiryDate"),
                None, new[] { ("InventoryImages", "ItemPhoto") }),
            ["ItemPhoto"] = new("UUID", F("InventoryId", "ReportId", "RoomId", "ReportType", "PhotoUrl"), None, None),
        };

        /// <summary>Parses a request body, keeping date strings as sent. Empty body: null.</summary>
        public static JToken Parse(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return null;
            using var r = new JsonTextReader(new StringReader(s)) { DateParseHandling = DateParseHandling.None };
            return JToken.ReadFrom(r);
        }

        public static Guid? Key(JToken row, string key) => Guid.TryParse((string)(row?[key] as JValue), out var g) && g != Guid.Empty ? g : null;

        static bool Blank(JToken v) => v == null || v.Type == JTokenType.Null || (v.Type == JTokenType.String && (string.IsNullOrEmpty((string)v) || (string)v == Guid.Empty.ToString()));

        /// <summary>Copies the kept fields of src into dst and upserts its children by UUID.</summary>
        public static void Merge(JObject dst, JObject src, string kind, JObject parent)
        {
            var n = Kinds[kind];
            foreach (var f in n.Fields)
                if (src.TryGetValue(f, out var v)) dst[f] = v.DeepClone();
            foreach (var (f, from) in n.Fill)
                if (Blank(dst[f]) && parent != null && !Blank(parent[from])) dst[f] = parent[from].DeepClone();
            foreach (var (list, childKind) in n.Children)
            {
                if (dst[list] is not JArray rows) dst[list] = rows = new JArray();
                if (src[list] is not JArray sent) continue;
                var ck = Kinds[childKind].Key;
                foreach (var c in sent.OfType<JObject>())
                {
                    var id = Key(c, ck);
                    if (id == null) continue;
                    var row = rows.OfType<JObject>().FirstOrDefault(r => Key(r, ck) == id);
                    if (c.Value<bool?>("Delete") == true) { row?.Remove(); continue; }
                    if (row == null) rows.Add(row = new JObject { [ck] = id.Value.ToString() });
                    Merge(row, c, childKind, dst);
                }
            }
        }

        /// <summary>A fresh row of the given kind (empty lists included) merged from src.</summary>
        public static JObject New(JObject src, string kind, JObject parent = null)
        {
            var row = new JObject { [Kinds[kind].Key] = Key(src, Kinds[kind].Key)?.ToString() };
            Merge(row, src, kind, parent);
            return row;
        }
    }
}
