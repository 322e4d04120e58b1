/*
 * Supplies the fixed checklist of item names to record for a given room type, and the group label
 * a room type belongs to. GetFilter compares the room string against a chain of known names and
 * builds a fresh list. Each list holds the fittings that room always gets, then, only when
 * unfurnished is false, the furniture and contents that are added on top. Unknown room names fall
 * through to a generic room checklist. GetGroupFromRoom gives the Compliance, Utility and Keys
 * names their own group labels and sends everything else to Inventory. Neither method keeps any
 * state, so they can be called in any order and as often as needed.
 */
using System.Collections.Generic;

namespace LorreLio.Helpers
{
    /// <summary>
    /// Has only static members and no fields, so an instance adds nothing beyond what the two
    /// static calls already return.
    /// </summary>
    public class InventoryFilters
    {
        /// <summary>
        /// Builds a new List&lt;string&gt; on every call, so a caller may add, remove or reorder
        /// entries without changing what later calls return. Entries come back in insertion order:
        /// the always-present items first, then the furnished extras. The unfurnished flag defaults
        /// to false, so a call with only a room name yields the longer, furnished checklist.
        /// Passing true trims each branch that has a furnished section back to its base list;
        /// branches without one ignore the flag. Names within a list are not de-duplicated.
        /// </summary>
        public static List<string> GetFilter(string room, bool unfurnished = false)
        {
            // Matching uses string ==, which is ordinal and case-sensitive. "basic room", or
            // "Kitchen" followed by a space, matches no branch and lands in the final else. A null
            // room also fails every comparison without throwing and gets that same generic list.
            if (room == "Basic Room")
            {
                // Unfurnished, this branch returns only five structural entries, with no windows,
                // keys, lighting or radiator entries.
                List<string> list = new List<string>();
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Flooring / Carpet");
                list.Add("General Overview");
                // Furnished, it appends 70 more names for 75 in total, reusing names that also
                // appear in the bedroom, hallway, bathroom, living-room and kitchen branches. This
                // list contains both 'Wall Unit' and 'Wall Units' as separate entries, and it uses
                // the lower-case 'Rubbish bin'. Under ordinal comparison, each of these spellings
                // is a different item.
                if (!unfurnished)
                {
                    list.Add("Bed");
                    list.Add("Bedside table");
                    list.Add("Blanket");
                    list.Add("Chair");
                    list.Add("CO1 Detector");
                    list.Add("Dressing table");
                    list.Add("Duvet");
                    list.Add("Duvet cover");
                    list.Add("Fitted sheet");
                    list.Add("Flat sheet");
                    list.Add("Mirror");
                    list.Add("Pillow");
                    list.Add("Pillow case");
                    list.Add("Reading lamp");
                    list.Add("Rubbish bin");
                    list.Add("Rug");
                    list.Add("Smoke Alarm");
                    list.Add("Valance");
                    list.Add("Velux window opening pole");
                    list.Add("Clock");
                    list.Add("Coat Hooks");
                    list.Add("Coat Stand");
                    list.Add("Door Bell Speaker");
                    list.Add("Fire Extinguisher or Blanket");
                    list.Add("General Waste Bin");
                    list.Add("Recycling Bin");
                    list.Add("Shelves");
                    list.Add("Shoe Rack");
                    list.Add("Stair Bannisters / Handrail");
                    list.Add("Stair Treads");
                    list.Add("Wall Unit");
                    list.Add("Bath mat");
                    list.Add("Extractor Fan");
                    list.Add("Scales");
                    list.Add("Toilet brush");
                    list.Add("Towel Hooks");
                    list.Add("Towel Rail");
                    list.Add("Towels");
                    list.Add("Arm Chair");
                    list.Add("Bookcase");
                    list.Add("Chaise Long");
                    list.Add("Coffee Table");
                    list.Add("Fireplace");
                    list.Add("Fireplace tool set");
                    list.Add("Foot stool");
                    list.Add("Gas/electric fire");
                    list.Add("Lamp");
                    list.Add("Side Table");
                    list.Add("Sideboard");
                    list.Add("Sofa");
                    list.Add("Table");
                    list.Add("TV");
                    list.Add("Base Units");
                    list.Add("Broom");
                    list.Add("Bucket");
                    list.Add("Dishwasher");
                    list.Add("Drying Rack");
                    list.Add("Duster");
                    list.Add("Dustpan and brush");
                    list.Add("Freezer");
                    list.Add("Gas Boiler");
                    list.Add("Ironing Board");
                    list.Add("Mop");
                    list.Add("Refrigerator");
                    list.Add("Sink / Taps / Draining Board");
                    list.Add("Tumble Dryer");
                    list.Add("Vaccuum Cleaner");
                    list.Add("Wall Units");
                    list.Add("Washing machine");
                    list.Add("Work surfaces");
                }
                // General Overview comes last in this base list, whereas most other room branches
                // put it first. Code that relies on position rather than name sees a different
                // order here.
                return list;
            } else if (room == "Summary Comments")
            {
                // Returns exactly one entry whatever the unfurnished flag is, and GetGroupFromRoom
                // files this name under Inventory.
                List<string> list = new List<string>();
                list.Add("Summary Comment");
                return list;
            } else if (room == "Keys")
            {
                // Eight key entries are always present, and furnished adds seven more for 15.
                // 'Post box key ' keeps its trailing space as part of the string, so an exact
                // comparison against it must include that space.
                List<string> list = new List<string>();
                list.Add("Front door key");
                list.Add("Back door key");
                list.Add("Windows key");
                list.Add("Fobs");
                list.Add("Patio/French doors key");
                list.Add("Post box key ");
                list.Add("Garage Door Fob");
                list.Add("Garage Door Key");
                if (!unfurnished)
                {
                    // The entries from here to Other are added only when unfurnished is false. An
                    // unfurnished property therefore cannot record an alarm code, meter key or
                    // communal keys through this checklist.
                    list.Add("Alarm code");
                    list.Add("Communal keys");
                    list.Add("Electricity key (prepaid)");
                    list.Add("Gas card (prepaid)");
                    list.Add("Meter Key");
                    list.Add("Shed /outhouse key");
                    list.Add("Other");

                }
                return list;
            } else if (room == "Utility")
            {
                // Utility and Compliance ignore the unfurnished flag and return three and four
                // entries. GetGroupFromRoom maps both names to group labels of their own rather
                // than Inventory.
                List<string> list = new List<string>();
                list.Add("Gas");
                list.Add("Electricity");
                list.Add("Water");
                return list;
            } else if (room == "Compliance")
            {
                List<string> list = new List<string>();
                // 'CO1 & Smoke Alarms' is one combined entry here, while the room checklists list
                // 'CO1 Detector' and 'Smoke Alarm' as separate items.
                list.Add("CO1 & Smoke Alarms");
                list.Add("Gas Safety Certificate");
                list.Add("Electrical Safety Certificate");
                list.Add("Energy Performance Certificate");
                return list;
            } else if (room == "Communal Entrance")
            {
                List<string> list = new List<string>();

                // The base list is the 13 entries that most interior rooms share, from General
                // Overview to Radiator, plus letterbox, door bell, entry system and two bins, for
                // 18. Furnished adds 16, for 34.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Letterbox");
                list.Add("Door Bell");
                list.Add("Security Entry System");
                list.Add("Radiator");
                list.Add("General Waste Bin");
                list.Add("Recycling Bin");

                if (!unfurnished)
                {
                    list.Add("Clock");
                    list.Add("CO1 Detector");
                    list.Add("Coat Hooks");
                    list.Add("Coat Stand");
                    list.Add("Door Bell Speaker");
                    list.Add("Fire Extinguisher or Blanket");
                    // Furnished, 'General Waste Bin' and 'Recycling Bin' are added here a second
                    // time after already appearing in the base list. The returned list therefore
                    // holds each of them twice, and anything keyed by item name meets a repeated
                    // key.
                    list.Add("General Waste Bin");
                    list.Add("Mirror");
                    list.Add("Recycling Bin");
                    list.Add("Rubbish Bin");
                    list.Add("Shelves");
                    list.Add("Shoe Rack");
                    list.Add("Smoke Alarm");
                    list.Add("Stair Bannisters / Handrail");
                    list.Add("Stair Treads");
                    list.Add("Wall Unit");
                }
                return list;
            } else if (room == "Porch")
            {
                List<string> list = new List<string>();

                // Uses the shared 13-entry base without Communal Entrance's letterbox, bell,
                // entry-system and bin items. Furnished adds 12, for 25.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");

                if (!unfurnished)
                {
                    list.Add("Clock");
                    list.Add("CO1 Detector");
                    list.Add("Coat Hooks");
                    list.Add("Coat Stand");
                    list.Add("Door Bell Speaker");
                    list.Add("Fire Extinguisher or Blanket");
                    list.Add("Mirror");
                    list.Add("Rubbish Bin");
                    list.Add("Shelves");
                    list.Add("Shoe Rack");
                    list.Add("Smoke Alarm");
                    list.Add("Wall Unit");

                }
                return list;
            } else if (room == "Hallway & Stairs")
            {
                List<string> list = new List<string>();

                // Adds Stair Treads and Stair Bannisters / Handrail to the shared 13, for 15.
                // Furnished adds 14, including Gas Boiler and the Velux pole, for 29.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Stair Treads");
                list.Add("Stair Bannisters / Handrail");
                list.Add("Radiator");

                if (!unfurnished)
                {
                    list.Add("Clock");
                    list.Add("CO1 Detector");
                    list.Add("Coat Hooks");
                    list.Add("Coat Stand");
                    list.Add("Door Bell Speaker");
                    list.Add("Fire Extinguisher or Blanket");
                    list.Add("Gas Boiler");
                    list.Add("Mirror");
                    list.Add("Rubbish Bin");
                    list.Add("Shelves");
                    list.Add("Shoe Rack");
                    list.Add("Smoke Alarm");
                    list.Add("Velux window opening pole");
                    list.Add("Wall Unit");
                }
                return list;
            } else if(room == "Kitchen")
            {
                List<string> list = new List<string>();

                // The refrigerator, freezer, dishwasher, microwave, oven and hob sit in this base
                // list, so they stay even when unfurnished is true. Kitchen Utility Room and Store
                // Room instead put refrigerator, freezer and dishwasher only in their furnished
                // sections. The base list is 25 entries, and furnished adds 14 for 39.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Work surfaces");
                list.Add("Sink / Taps / Draining Board");
                list.Add("Base Units");
                // This branch has the singular 'Wall Unit' beside the plural 'Base Units', while
                // Store Room's furnished list uses 'Wall Units'. The two spellings are different
                // strings.
                list.Add("Wall Unit");
                list.Add("Cooker Hobs & Controls");
                list.Add("Extractor Fan");
                list.Add("Oven & Controls");
                list.Add("Refrigerator");
                list.Add("Freezer");
                list.Add("Dishwasher");
                list.Add("Microwave");
                list.Add("Radiator");
                list.Add("Rubbish Bin");

                if (!unfurnished)
                {
                    list.Add("Breakfast Stools");
                    list.Add("Chairs");
                    list.Add("Clock");
                    list.Add("CO1 Detector");
                    list.Add("Fire Extinguisher or Blanket");
                    list.Add("Gas Boiler");
                    list.Add("Kettle");
                    list.Add("Shelves");
                    list.Add("Smoke Alarm");
                    list.Add("Table");
                    list.Add("Toaster");
                    list.Add("Tumble Dryer");
                    list.Add("Velux window opening pole");
                    list.Add("Washing machine");
                }
                return list;
            } else if (room == "Kitchen Utility Room")
            {
                List<string> list = new List<string>();

                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                // Here Smoke Alarm is part of the base list, while Radiator is furnished-only.
                // Most other branches do the reverse: Radiator is always present and Smoke Alarm
                // appears only when furnished.
                list.Add("Smoke Alarm");
                list.Add("Work surfaces");
                list.Add("Base Units");
                list.Add("Wall Unit");
                list.Add("Sink / Taps / Draining Board");

                if (!unfurnished)
                {
                    // The base list is 17 entries, and furnished adds 20 cleaning, laundry and
                    // appliance items for 37.
                    list.Add("Broom");
                    list.Add("Bucket");
                    list.Add("CO1 Detector");
                    list.Add("Dishwasher");
                    list.Add("Drying Rack");
                    list.Add("Duster");
                    list.Add("Dustpan and brush");
                    list.Add("Fire Extinguisher or Blanket");
                    list.Add("Freezer");
                    list.Add("Gas Boiler");
                    list.Add("Ironing Board");
                    list.Add("Mop");
                    list.Add("Radiator");
                    list.Add("Refrigerator");
                    list.Add("Rubbish Bin");
                    list.Add("Shelves");
                    list.Add("Tumble Dryer");
                    list.Add("Vaccuum Cleaner");
                    list.Add("Velux window opening pole");
                    list.Add("Washing machine");
                }
                return list;
            } else if (room == "Store Room")
            {
                List<string> list = new List<string>();

                // The base list is the shared 13 plus Shelves. Furnished adds 23 items for 37,
                // including both 'Base Units' and 'Wall Units' and a 'Sink / Taps / Draining
                // Board' that only appears when furnished.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");
                list.Add("Shelves");

                if (!unfurnished)
                {
                    list.Add("Base Units");
                    list.Add("Broom");
                    list.Add("Bucket");
                    list.Add("CO1 Detector");
                    list.Add("Dishwasher");
                    list.Add("Drying Rack");
                    list.Add("Duster");
                    list.Add("Dustpan and brush");
                    list.Add("Fire Extinguisher or Blanket");
                    list.Add("Freezer");
                    list.Add("Gas Boiler");
                    list.Add("Ironing Board");
                    list.Add("Mop");
                    list.Add("Refrigerator");
                    list.Add("Rubbish Bin");
                    list.Add("Sink / Taps / Draining Board");
                    list.Add("Smoke Alarm");
                    list.Add("Tumble Dryer");
                    list.Add("Vaccuum Cleaner");
                    list.Add("Velux window opening pole");
                    list.Add("Wall Units");
                    list.Add("Washing machine");
                    list.Add("Work surfaces");
                }
                return list;
            } else if (room == "Dining Room")
            {
                List<string> list = new List<string>();

                // Table and Chairs are part of the base list, so they are present even when
                // unfurnished is true. Furnished adds 10, for 25.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Table");
                list.Add("Chairs");
                list.Add("Radiator");

                if (!unfurnished)
                {
                    list.Add("CO1 Detector");
                    list.Add("Gas/electric fire");
                    list.Add("Lamp");
                    list.Add("Rubbish Bin");
                    list.Add("Rug");
                    list.Add("Shelves");
                    list.Add("Sideboard");
                    list.Add("Smoke Alarm");
                    list.Add("Velux window opening pole");
                    list.Add("Wall Unit");
                }
                return list;
            } else if (room == "Reception Room")
            {
                List<string> list = new List<string>();

                // Reception Room and Conservatory build identical lists, entry for entry and in
                // the same order: the shared 13 plus, when furnished, 22 living-room items, for
                // 35. The two branches are separate code, so editing one leaves the other
                // unchanged.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");

                if (!unfurnished)
                {
                    list.Add("Arm Chair");
                    list.Add("Bookcase");
                    list.Add("Chair");
                    list.Add("Chaise Long");
                    list.Add("CO1 Detector");
                    list.Add("Coffee Table");
                    list.Add("Fireplace");
                    list.Add("Fireplace tool set");
                    list.Add("Foot stool");
                    list.Add("Gas/electric fire");
                    list.Add("Lamp");
                    list.Add("Rubbish Bin");
                    list.Add("Rug");
                    list.Add("Shelves");
                    list.Add("Side Table");
                    list.Add("Sideboard");
                    list.Add("Smoke Alarm");
                    list.Add("Sofa");
                    list.Add("Table");
                    list.Add("TV");
                    list.Add("Velux window opening pole");
                    list.Add("Wall Unit");
                }
                return list;
            } else if (room == "Conservatory")
            {
                List<string> list = new List<string>();

                // Same entries and order as the Reception Room branch.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");

                if (!unfurnished)
                {
                    list.Add("Arm Chair");
                    list.Add("Bookcase");
                    list.Add("Chair");
                    list.Add("Chaise Long");
                    list.Add("CO1 Detector");
                    list.Add("Coffee Table");
                    list.Add("Fireplace");
                    list.Add("Fireplace tool set");
                    list.Add("Foot stool");
                    list.Add("Gas/electric fire");
                    list.Add("Lamp");
                    list.Add("Rubbish Bin");
                    list.Add("Rug");
                    list.Add("Shelves");
                    list.Add("Side Table");
                    list.Add("Sideboard");
                    list.Add("Smoke Alarm");
                    list.Add("Sofa");
                    list.Add("Table");
                    list.Add("TV");
                    list.Add("Velux window opening pole");
                    list.Add("Wall Unit");
                }
                return list;
            }
            else if (room == "Bedroom")
            {
                List<string> list = new List<string>();

                // The base list is the shared 13 plus Wardrobe / Cupboard. It matches the fallback
                // list for unmatched room names in content and order, so an unfurnished Bedroom
                // and an unknown room name both give the same 14 entries. Furnished adds 19
                // bedding and furniture items, for 33.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");
                list.Add("Wardrobe / Cupboard");

                if (!unfurnished)
                {
                    list.Add("Bed");
                    list.Add("Bedside table");
                    list.Add("Blanket");
                    list.Add("Chair");
                    list.Add("CO1 Detector");
                    list.Add("Dressing table");
                    list.Add("Duvet");
                    list.Add("Duvet cover");
                    list.Add("Fitted sheet");
                    list.Add("Flat sheet");
                    list.Add("Mirror");
                    list.Add("Pillow");
                    list.Add("Pillow case");
                    list.Add("Reading lamp");
                    // This branch uses the lower-case 'Rubbish bin', as do Basic Room, Bathroom,
                    // Study and both outside branches. The remaining rooms use 'Rubbish Bin'.
                    // Ordinal comparison treats the two spellings as different items.
                    list.Add("Rubbish bin");
                    list.Add("Rug");
                    list.Add("Smoke Alarm");
                    list.Add("Valance");
                    list.Add("Velux window opening pole");
                }
                return list;
            }
            else if (room == "Bathroom")
            {
                List<string> list = new List<string>();

                // The base list has 22 entries: the shared 13 plus sanitary fittings such as
                // toilet, basin, bath and shower, which stay when unfurnished. Furnished adds 12,
                // for 34.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");
                list.Add("Mirror");
                list.Add("Toilet");
                list.Add("Toilet roll holder");
                list.Add("Hand basin & Taps");
                list.Add("Vanity Unit under basin");
                list.Add("Cabinet");
                list.Add("Bath & Taps");
                list.Add("Shower");
                list.Add("Shower curtain / screen");

                if (!unfurnished)
                {
                    list.Add("Bath mat");
                    list.Add("CO1 Detector");
                    list.Add("Extractor Fan");
                    list.Add("Rubbish bin");
                    list.Add("Scales");
                    list.Add("Shelves");
                    list.Add("Smoke Alarm");
                    list.Add("Toilet brush");
                    list.Add("Towel Hooks");
                    list.Add("Towel Rail");
                    list.Add("Towels");
                    list.Add("Velux window opening pole");
                }
                return list;
            }
            else if (room == "Study")
            {
                List<string> list = new List<string>();

                // Uses the shared 13-entry base. Furnished adds 11, for 24.
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");

                if (!unfurnished)
                {
                    list.Add("Bookcase");
                    list.Add("Chairs");
                    list.Add("CO1 Detector");
                    list.Add("Lamp");
                    list.Add("Rubbish bin");
                    list.Add("Shelves");
                    list.Add("Sideboard");
                    list.Add("Smoke Alarm");
                    list.Add("Table");
                    list.Add("Velux window opening pole");
                    list.Add("Wall Unit");
                }
                return list;
            }
            else if (room == "Outside Front")
            {
                List<string> list = new List<string>();

                // Drops the indoor base items, so there is no General Overview, Ceiling, Walls or
                // light switch entry. Instead it lists exterior fabric, boundaries and bins, for
                // 16 base entries, and furnished adds 17 garden items for 33.
                list.Add("Front Door");
                list.Add("Letterbox");
                list.Add("Door Bell");
                list.Add("Security Entry System");
                list.Add("Security Lights");
                list.Add("Outdoor lights");
                list.Add("Roof");
                list.Add("Guttering");
                list.Add("Wall / Fence");
                list.Add("Hedges");
                list.Add("Gate");
                list.Add("Path");
                list.Add("Front Lawn");
                list.Add("General Waste Bin");
                list.Add("Recycling Bin");
                // Garden Waste Bin is in the base list here but furnished-only in Outside Back.
                // General Waste Bin and Recycling Bin appear in this outdoor branch but not in
                // Outside Back.
                list.Add("Garden Waste Bin");

                if (!unfurnished)
                {
                    list.Add("Barbeque");
                    list.Add("Chair");
                    list.Add("Compost bin");
                    list.Add("Fork");
                    list.Add("Greenhouse");
                    list.Add("Hand fork");
                    list.Add("Hand trowel");
                    list.Add("Hoe");
                    list.Add("Hose");
                    list.Add("Lawn mower");
                    list.Add("Rake");
                    list.Add("Rubbish bin");
                    list.Add("Shed");
                    list.Add("Spade");
                    list.Add("Table");
                    list.Add("Watering can");
                    list.Add("Yard brush");
                }
                return list;
            }
            else if (room == "Outside Back")
            {
                List<string> list = new List<string>();

                // The base list has 12 entries, including Gate Key and Patio. Furnished adds 22
                // for 34, among them Ladder, Plant pots, Shed key and Sun umbrella, which the
                // front branch does not list.
                list.Add("Back Door");
                list.Add("Gate");
                list.Add("Gate Key");
                list.Add("Security Lights");
                list.Add("Outdoor lights");
                list.Add("Roof");
                list.Add("Guttering");
                list.Add("Wall / Fence");
                list.Add("Hedges");
                list.Add("Path");
                list.Add("Patio");
                list.Add("Rear Lawn");

                if (!unfurnished)
                {
                    list.Add("Barbeque");
                    list.Add("Chair");
                    list.Add("Compost bin");
                    list.Add("Fork");
                    list.Add("Garden Waste Bin");
                    list.Add("Greenhouse");
                    list.Add("Hand fork");
                    list.Add("Hand trowel");
                    list.Add("Hoe");
                    list.Add("Hose");
                    list.Add("Ladder");
                    list.Add("Lawn mower");
                    list.Add("Plant pots");
                    list.Add("Rake");
                    list.Add("Rubbish bin");
                    list.Add("Shed");
                    list.Add("Shed key");
                    list.Add("Spade");
                    list.Add("Sun umbrella");
                    list.Add("Table");
                    list.Add("Watering can");
                    list.Add("Yard brush");
                }
                return list;
            }
            else if (room == "Garage")
            {
                List<string> list = new List<string>();

                // Has no General Overview, Curtains/Blinds or Radiator. It does list Roof,
                // Guttering and Security Lights alongside the interior items, for 15 base entries.
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Roof");
                list.Add("Guttering");
                list.Add("Wall Unit");
                list.Add("Base Units");
                list.Add("Security Lights");

                if (!unfurnished)
                {
                    // Furnished adds only Ladder and Shelves, for 17 entries, the smallest
                    // furnished section of any branch that has one.
                    list.Add("Ladder");
                    list.Add("Shelves");

                }
                return list;
            }
            else
            {
                // Fallback for any room name not matched above, including null. It never reads
                // unfurnished, so both flag values return the same 14 entries.
                List<string> list = new List<string>();
                list.Add("General Overview");
                list.Add("Ceiling");
                list.Add("Walls");
                list.Add("Door");
                list.Add("Windows");
                list.Add("Door Key");
                list.Add("Window Keys");
                list.Add("Flooring / Carpet");
                list.Add("Curtains/Blinds");
                list.Add("Light Fittings");
                list.Add("Light Bulbs");
                list.Add("Light Switches/Sockets");
                list.Add("Radiator");
                list.Add("Wardrobe / Cupboard");
                return list;
            }

        }

        /// <summary>
        /// Maps a room type to a group label. Only the exact, case-sensitive strings Compliance,
        /// Utility and Keys get a group of their own. Every other value returns Inventory,
        /// including Summary Comments, Basic Room, every room GetFilter knows and any unknown name.
        /// </summary>
        public static string GetGroupFromRoom(string RoomType)
        {
            // A switch on a null string matches no case and takes the default, so null returns
            // Inventory without throwing.
            switch (RoomType)
            {
                case "Compliance":
                    return "Compliance";
                case "Utility":
                    return "Utility";
                // Keys maps to the singular Key, so the group label does not always equal the room
                // name, while Compliance and Utility map to themselves.
                case "Keys":
                    return "Key";
                default:
                    return "Inventory";
            }
        }
    }
}
