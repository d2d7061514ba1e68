// Stand-in for the app's account/equipment server: accounts, sessions, account data, friends and device registration.
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

public sealed partial class StandInServer
{
    // ---------------------------------------------------------------- accounts and sessions

    private Reply CreateAccount(Params p)
    {
        string userName = p.Required("username").Trim();
        string hashedPassword = p.Required("hashed_pw");
        string email = p.Required("email").Trim();
        string nickName = p.Required("nickname").Trim();

        if (!LooksLikeEmail(email))
            return Fail(1011, "Email is not valid.");
        if (_state.EmailTaken(email))
            return Fail(1134, "Email is already registered.");
        if (_state.NameTaken(userName))
            return Fail(1135, "User name is already taken.");
        if (!ServerState.Same(nickName, userName) && _state.NameTaken(nickName))
            return Fail(1136, "Nickname is already taken.");

        var account = new Account
        {
            CustomerId = _state.NextCustomerId++,
            DalviRelId = Guid.NewGuid().ToString("N"),
            UserName = userName,
            Email = email,
            NickName = nickName,
            Gender = p.Optional("gender"),
            FirstName = Spaces(p.Optional("firstname")),
            LastName = Spaces(p.Optional("lastname")),
            Dexterity = p.Optional("dexterity"),
            Country = p.Optional("country"),
            PhoneNumber = p.Optional("phone_number"),
            LeadSource = Spaces(p.Optional("lead_source")),
            ShippingAddress1 = Spaces(p.Optional("shipping_address1")),
            ShippingAddress2 = Spaces(p.Optional("shipping_address2")),
            ShippingCity = Spaces(p.Optional("shipping_city")),
            ShippingState = p.Optional("shipping_state"),
            ShippingPostalCode = p.Optional("shipping_postal_code"),
            CreatedUtc = DateTime.UtcNow,
        };
        account.SetPassword(hashedPassword);
        _state.Accounts.Add(account);

        string session = _state.NewSession(account);
        return Ok(new JsonObject { ["session-guid"] = session, ["customerid"] = account.CustomerId }, changed: true);
    }

    private Reply AuthUser(Params p)
    {
        string name = p.Required("username").Trim();
        string? hashedPassword = p.Get("hashedpw");
        Account? account = _state.FindByLoginName(name);
        if (account == null)
            return Fail(1001, "Unknown user name or e-mail.");
        if (!account.CheckPassword(hashedPassword))
            return Fail(1002, "Wrong user name or password.");

        string session = _state.NewSession(account);
        return Ok(new JsonObject { ["session-guid"] = session, ["customerid"] = account.CustomerId }, changed: true);
    }

    private Reply GetInfo(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();

        var data = new JsonObject
        {
            ["customerid"] = account.CustomerId.ToString(System.Globalization.CultureInfo.InvariantCulture),
            ["username"] = account.UserName,
            ["email"] = account.Email,
            ["nickname"] = account.NickName,
            ["firstname"] = account.FirstName,
            ["lastname"] = account.LastName,
            ["gender"] = account.Gender,
            ["dexterity"] = account.Dexterity,
            ["country"] = account.Country,
            ["phone_number"] = account.PhoneNumber,
            ["lead_source"] = account.LeadSource,
            ["shipping_address1"] = account.ShippingAddress1,
            ["shipping_address2"] = account.ShippingAddress2,
            ["shipping_city"] = account.ShippingCity,
            ["shipping_state"] = account.ShippingState,
            ["shipping_postal_code"] = account.ShippingPostalCode,
            ["partner-keys"] = new JsonObject { ["dalvirel-id"] = account.DalviRelId },
        };
        if (account.Status != null)
            data["status"] = account.Status;
        if (account.AccountData != null)
            data["dalvirel_app_settings"] = JsonNode.Parse(account.AccountData);
        return Ok(data);
    }

    private Reply PasswordReset(Params p)
    {
        string requested = p.Required("username").Trim();
        Account? account = _state.Accounts.FirstOrDefault(a => ServerState.Same(a.Email, requested))
                           ?? _state.FindByLoginName(requested);
        if (account == null)
            return Fail(1001, "No account is registered with this e-mail.");

        _state.ResetRequests.Add(new ResetRequest
        {
            Requested = requested,
            Email = account.Email,
            UserName = account.UserName,
            CustomerId = account.CustomerId,
            RequestedUtc = DateTime.UtcNow,
        });
        return Ok(changed: true);
    }

    private Reply SetAccountData(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();

        JsonObject? record = ReadUserRecord(p.Get("data"));
        if (record == null)
            return Fail(1203, "Account data could not be read.");

        string action = (FieldIgnoringCase(record, "action") ?? "").Trim().ToLowerInvariant();
        bool stored = account.AccountData != null;
        if (action == "add" && stored)
            return Fail(1201, "Account data already exists.");
        if (action == "update" && !stored)
            return Fail(1202, "Account data does not exist.");

        account.AccountData = record.ToJsonString();
        if (!string.IsNullOrWhiteSpace(p.Get("status")))
            account.Status = p.Get("status")!.Trim();
        return Ok(changed: true);
    }

    /// <summary>The "data" parameter is {"data": record}; the record may itself arrive as JSON text.</summary>
    private static JsonObject? ReadUserRecord(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;
        try
        {
            JsonNode? outer = JsonNode.Parse(text);
            JsonNode? inner = outer is JsonObject o && o.ContainsKey("data") ? o["data"] : null;
            if (inner is JsonValue v && v.TryGetValue(out string? innerText))
                inner = JsonNode.Parse(innerText);
            return inner as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    private static string? FieldIgnoringCase(JsonObject o, string name)
    {
        foreach (var (key, value) in o)
        {
            if (key.Equals(name, StringComparison.OrdinalIgnoreCase) && value is JsonValue v && v.TryGetValue(out string? s))
                return s;
        }
        return null;
    }

    private Reply ChangeNickname(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        string newNick = p.Required("new_nickname").Trim();
        if (!account.CheckPassword(p.Get("hashedpw")))
            return Fail(1002, "Wrong password.");
        if (_state.NameTaken(newNick, except: account))
            return Fail(1136, "Nickname is already taken.");

        bool changed = account.NickName != newNick;
        account.NickName = newNick;
        return Ok(new JsonObject { ["nickname"] = account.NickName }, changed);
    }

    private Reply ValidateEmailExists(Params p)
    {
        string email = p.Required("email").Trim();
        return Ok(new JsonObject { ["exists"] = _state.EmailTaken(email) });
    }

    private Reply ValidateUserName(Params p)
    {
        string name = p.Required("username").Trim();
        return Ok(new JsonObject { ["doesUserExist"] = _state.NameTaken(name) });
    }

    // ---------------------------------------------------------------- friends

    private Reply GetFriends(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        return Ok(FriendList(account));
    }

    private Reply AddFriend(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        Account? friend = _state.FindBySession(p.Get("friendsessionid"));
        if (friend == null)
            return Fail(2001, "The friend is not logged in (friend session is not valid).");
        if (friend == account)
            return Fail(2002, "An account can't be its own friend.");

        bool changed = !account.Friends.Contains(friend.CustomerId);
        if (changed)
            account.Friends.Add(friend.CustomerId);
        return Ok(FriendList(account), changed);
    }

    private Reply DeleteFriend(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        string dalviRelId = p.Required("dalvirel-id");
        Account? friend = _state.Accounts.FirstOrDefault(a => a.DalviRelId == dalviRelId);
        if (friend == null || !account.Friends.Remove(friend.CustomerId))
            return Fail(2003, "This player is not in the friend list.");
        return Ok(FriendList(account), changed: true);
    }

    private JsonObject FriendList(Account account)
    {
        var friends = new JsonArray();
        foreach (int id in account.Friends)
        {
            Account? f = _state.FindByCustomerId(id);
            if (f == null)
                continue;
            friends.Add(new JsonObject
            {
                ["partner-keys"] = new JsonObject { ["dalvirel-id"] = f.DalviRelId },
                ["email"] = f.Email,
                ["username"] = f.UserName,
                ["firstName"] = f.FirstName,
                ["lastName"] = f.LastName,
                ["nickname"] = f.NickName,
            });
        }
        return new JsonObject { ["friends"] = friends };
    }

    // ---------------------------------------------------------------- devices

    private Reply RegisterMobile(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();
        string esn = p.Required("esn").Trim();

        DeviceRecord? existing = _state.Devices.FirstOrDefault(d => ServerState.Same(d.Esn, esn));
        if (existing != null)
        {
            return existing.CustomerId == account.CustomerId
                ? Fail(1060, "This device is already registered to this user.")
                : Fail(1061, "This device is registered to another user.");
        }
        if (!_state.KnownEsns.Any(e => ServerState.Same(e, esn)))
            return Fail(1019, "Device ESN does not match our records.");

        _state.Devices.Add(new DeviceRecord
        {
            Esn = esn,
            CustomerId = account.CustomerId,
            Sku = p.Optional("sku"),
            RegisteredUtc = DateTime.UtcNow,
        });
        return Ok(new JsonObject { ["customerid"] = account.CustomerId, ["esn"] = esn }, changed: true);
    }

    private Reply GetCustomerEsns(Params p)
    {
        Account? account = _state.FindBySession(p.Get("session"));
        if (account == null)
            return BadSession();

        var rows = new JsonArray();
        foreach (var d in _state.Devices.Where(d => d.CustomerId == account.CustomerId))
            rows.Add(new JsonArray(d.CustomerId, d.Esn, d.Sku));
        return Ok(new JsonObject
        {
            ["data"] = new JsonObject
            {
                ["COLUMNS"] = new JsonArray("CUSTOMERID", "ESN", "SKU"),
                ["DATA"] = rows,
            },
        });
    }

    private Reply AddKnownEsnRequest(Params p)
    {
        string esn = p.Required("esn").Trim();
        bool changed = AddKnownEsnLocked(esn);
        return Ok(new JsonObject { ["esn"] = esn }, changed);
    }

    // ---------------------------------------------------------------- helpers

    private static bool LooksLikeEmail(string s)
    {
        int at = s.IndexOf('@');
        return at > 0 && at == s.LastIndexOf('@') && s.IndexOf('.', at) > at + 1 && !s.EndsWith('.') && !s.Contains(' ');
    }

    /// <summary>RegistrationView sends spaces in names and address lines as "%20".</summary>
    private static string Spaces(string s) => s.Replace("%20", " ");
}
