// Stand-in for the app's account/equipment server: each account's club bags and their clubs.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class StandInServer
{
    private const string DefaultBagName = "My Bag";

    /// <summary>GetBag: the bag named by bagId, or the account's default bag (made empty on first ask).</summary>
    private Reply GetBag(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        Bag? bag = FindBag(account, p.Int("bagId"), out bool created);
        if (bag == null)
            return Fail(4001, "Bag not found.");
        return Ok(BagJson(bag), created);
    }

    /// <summary>
    /// UpdateBag: "data" is the whole bag. Its clubs replace the stored ones; a stored club is matched
    /// by id, else by type, brand and model (brand and model ignoring case). A matched club keeps its
    /// stamp unless type, slot, brand, model or range changed; new and changed clubs get the current
    /// server time. Stored clubs the request does not name are removed.
    /// </summary>
    private Reply UpdateBag(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();

        BagUpdate? update;
        try
        {
            update = JsonSerializer.Deserialize<BagUpdate>(p.Required("data"));
        }
        catch (JsonException)
        {
            update = null;
        }
        if (update == null)
            return Fail(4003, "Bag data could not be read.");

        Bag? bag = FindBag(account, update.id, out _);
        if (bag == null)
            return Fail(4001, "Bag not found.");

        if (!string.IsNullOrWhiteSpace(update.name))
            bag.Name = update.name;
        if (update.is_default is int isDefault)
            bag.IsDefault = isDefault;
        if (update.active is int active)
            bag.Active = active;

        long now = ServerClockNow();
        var remaining = bag.Clubs.ToList();
        var result = new List<BagClub>();
        foreach (var sent in update.clubs ?? new List<ClubUpdate>())
        {
            string type = sent.type ?? "";
            string brand = sent.alt_brand ?? "";
            string model = sent.alt_model ?? "";
            BagClub? club = remaining.FirstOrDefault(c => sent.id > 0 && c.Id == sent.id)
                            ?? remaining.FirstOrDefault(c => c.Type == type &&
                                                             string.Equals(c.AltBrand, brand, StringComparison.OrdinalIgnoreCase) &&
                                                             string.Equals(c.AltModel, model, StringComparison.OrdinalIgnoreCase));
            if (club == null)
            {
                club = new BagClub { Id = _state.NextClubId++, Rfid = sent.rfid ?? "" };
            }
            else
            {
                remaining.Remove(club);
                if (club.Type == type && club.Slot == sent.slot && club.AltBrand == brand &&
                    club.AltModel == model && club.Range == sent.range)
                {
                    result.Add(club);
                    continue;
                }
            }
            club.Type = type;
            club.Slot = sent.slot;
            club.AltBrand = brand;
            club.AltModel = model;
            club.Range = sent.range;
            club.LastModified = now;
            result.Add(club);
        }
        bag.Clubs = result;
        return Ok(new JsonObject { ["data"] = BagJson(bag) }, changed: true);
    }

    /// <summary>
    /// AddClubToBag: puts a club of the type into the slot. A club of the same type in the bag is
    /// changed rather than doubled; a different club in that in-bag slot (1..14) is moved out to slot 0.
    /// </summary>
    private Reply AddClubToBag(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        Bag? bag = FindBag(account, p.Int("bagId"), out _);
        if (bag == null)
            return Fail(4001, "Bag not found.");

        string type = p.Required("type");
        int slot = p.Int("slot") ?? 0;
        long now = ServerClockNow();

        BagClub? club = bag.Clubs.FirstOrDefault(c => c.Type == type);
        if (club == null)
        {
            club = new BagClub { Id = _state.NextClubId++, Type = type };
            bag.Clubs.Add(club);
        }
        if (slot >= 1 && slot <= 14)
        {
            foreach (var other in bag.Clubs.Where(c => c != club && c.Slot == slot))
            {
                other.Slot = 0;
                other.LastModified = now;
            }
        }
        club.Slot = slot;
        club.Range = p.Int("yardage") ?? 0;
        club.AltBrand = p.Optional("brand");
        club.AltModel = p.Optional("model");
        club.LastModified = now;
        return Ok(new JsonObject { ["data"] = BagJson(bag) }, changed: true);
    }

    /// <summary>DeleteClubFromBag: removes the bag's clubs of the given type.</summary>
    private Reply DeleteClubFromBag(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        Bag? bag = FindBag(account, p.Int("bagId"), out _);
        if (bag == null)
            return Fail(4001, "Bag not found.");

        string type = p.Required("type");
        if (bag.Clubs.RemoveAll(c => c.Type == type) == 0)
            return Fail(4002, "No club of this type is in the bag.");
        return Ok(new JsonObject { ["data"] = BagJson(bag) }, changed: true);
    }

    /// <summary>
    /// A bag id above 0 must be one of the account's bags; none (or 0 and below) means the default
    /// bag: the first one marked default, else the first, else a new empty one.
    /// </summary>
    private Bag? FindBag(Account account, int? bagId, out bool created)
    {
        created = false;
        if (bagId is int id && id > 0)
            return account.Bags.FirstOrDefault(b => b.Id == id);

        Bag? bag = account.Bags.FirstOrDefault(b => b.IsDefault == 1) ?? account.Bags.FirstOrDefault();
        if (bag == null)
        {
            bag = new Bag { Id = _state.NextBagId++, Name = DefaultBagName, IsDefault = 1, Active = 1 };
            account.Bags.Add(bag);
            created = true;
        }
        return bag;
    }

    private static JsonObject BagJson(Bag bag)
    {
        var clubs = new JsonObject();
        int index = 0;
        foreach (var c in bag.Clubs.OrderBy(c => c.Slot == null).ThenBy(c => c.Slot).ThenBy(c => c.Id))
        {
            var club = new JsonObject
            {
                ["id"] = c.Id,
                ["rfid"] = c.Rfid,
                ["type"] = c.Type,
                ["range"] = c.Range,
                ["alt_brand"] = c.AltBrand,
                ["alt_model"] = c.AltModel,
            };
            if (c.Slot != null)
                club["slot"] = c.Slot.Value;
            club["last_modified"] = c.LastModified;
            clubs[(index++).ToString(System.Globalization.CultureInfo.InvariantCulture)] = club;
        }
        return new JsonObject
        {
            ["id"] = bag.Id,
            ["name"] = bag.Name,
            ["is_default"] = bag.IsDefault,
            ["active"] = bag.Active,
            ["clubs"] = clubs,
        };
    }

    // The shape EquipmentApi.UpdateBag serializes (OldApiBagModel / OldApiClubModel through Newtonsoft).
#pragma warning disable IDE1006
    private sealed class BagUpdate
    {
        public int? id { get; set; }
        public string? name { get; set; }
        public int? is_default { get; set; }
        public int? active { get; set; }
        public List<ClubUpdate>? clubs { get; set; }
    }

    private sealed class ClubUpdate
    {
        public string? type { get; set; }
        public int range { get; set; }
        public int id { get; set; }
        public string? rfid { get; set; }
        public int? slot { get; set; }
        public string? alt_brand { get; set; }
        public string? alt_model { get; set; }
        public long? last_modified { get; set; }
    }
#pragma warning restore IDE1006
}
