// Stand-in for the app's account/equipment server: the stored state (accounts, sessions, devices, bags) and its JSON file.
using System.Security.Cryptography;
using System.Text.Json;

namespace Server;

/// <summary>Everything the server stand-in knows. Saved whole as JSON when a data file is set.</summary>
internal sealed class ServerState
{
    public int NextCustomerId { get; set; } = 1;
    public int NextBagId { get; set; } = 1;
    public int NextClubId { get; set; } = 1;
    public List<Account> Accounts { get; set; } = new();
    /// <summary>session guid → customer id.</summary>
    public Dictionary<string, int> Sessions { get; set; } = new();
    /// <summary>ESNs the server accepts for registration.</summary>
    public List<string> KnownEsns { get; set; } = new();
    public List<DeviceRecord> Devices { get; set; } = new();
    public List<ResetRequest> ResetRequests { get; set; } = new();

    private static readonly JsonSerializerOptions FileOptions = new() { WriteIndented = true };

    public static ServerState Load(string path)
    {
        if (!File.Exists(path))
            return new ServerState();
        string text = File.ReadAllText(path);
        if (string.IsNullOrWhiteSpace(text))
            return new ServerState();
        return JsonSerializer.Deserialize<ServerState>(text, FileOptions) ?? new ServerState();
    }

    public void Save(string path)
    {
        string? folder = Path.GetDirectoryName(Path.GetFullPath(path));
        if (!string.IsNullOrEmpty(folder))
            Directory.CreateDirectory(folder);
        string temp = path + ".tmp";
        File.WriteAllText(temp, JsonSerializer.Serialize(this, FileOptions));
        File.Move(temp, path, overwrite: true);
    }

    public Account? FindByCustomerId(int id) => Accounts.FirstOrDefault(a => a.CustomerId == id);

    public Account? FindBySession(string? session)
    {
        if (string.IsNullOrEmpty(session) || !Sessions.TryGetValue(session, out int id))
            return null;
        return FindByCustomerId(id);
    }

    /// <summary>A login name matches an account's user name, nickname or e-mail, ignoring case.</summary>
    public Account? FindByLoginName(string name) =>
        Accounts.FirstOrDefault(a => Same(a.UserName, name)) ??
        Accounts.FirstOrDefault(a => Same(a.NickName, name)) ??
        Accounts.FirstOrDefault(a => Same(a.Email, name));

    /// <summary>True when some account other than <paramref name="except"/> uses the name as user name or nickname.</summary>
    public bool NameTaken(string name, Account? except = null) =>
        Accounts.Any(a => a != except && (Same(a.UserName, name) || Same(a.NickName, name)));

    public bool EmailTaken(string email) => Accounts.Any(a => Same(a.Email, email));

    public string NewSession(Account account)
    {
        string guid = Guid.NewGuid().ToString();
        Sessions[guid] = account.CustomerId;
        return guid;
    }

    public static bool Same(string? a, string? b) =>
        !string.IsNullOrEmpty(a) && string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
}

internal sealed class Account
{
    public int CustomerId { get; set; }
    /// <summary>The account's partner key, sent as partner-keys.dalvirel-id.</summary>
    public string DalviRelId { get; set; } = "";
    public string UserName { get; set; } = "";
    public string Email { get; set; } = "";
    public string NickName { get; set; } = "";
    public string FirstName { get; set; } = "";
    public string LastName { get; set; } = "";
    public string Gender { get; set; } = "";
    public string Dexterity { get; set; } = "";
    public string Country { get; set; } = "";
    public string PhoneNumber { get; set; } = "";
    public string LeadSource { get; set; } = "";
    public string ShippingAddress1 { get; set; } = "";
    public string ShippingAddress2 { get; set; } = "";
    public string ShippingCity { get; set; } = "";
    public string ShippingState { get; set; } = "";
    public string ShippingPostalCode { get; set; } = "";
    /// <summary>Base64 salt and PBKDF2 hash of the client's hashed password.</summary>
    public string PasswordSalt { get; set; } = "";
    public string PasswordHash { get; set; } = "";
    /// <summary>The user status text the client last sent with SetAccountData (user.Status.ToString()); null until then.</summary>
    public string? Status { get; set; }
    /// <summary>The app's own user record from SetAccountData, as JSON text; null until the first "add".</summary>
    public string? AccountData { get; set; }
    public DateTime CreatedUtc { get; set; }
    /// <summary>Customer ids of this account's friends.</summary>
    public List<int> Friends { get; set; } = new();
    public List<Bag> Bags { get; set; } = new();

    public void SetPassword(string clientHash)
    {
        byte[] salt = RandomNumberGenerator.GetBytes(16);
        PasswordSalt = Convert.ToBase64String(salt);
        PasswordHash = Convert.ToBase64String(Derive(clientHash, salt));
    }

    public bool CheckPassword(string? clientHash)
    {
        if (string.IsNullOrEmpty(clientHash) || string.IsNullOrEmpty(PasswordSalt))
            return false;
        byte[] expected = Convert.FromBase64String(PasswordHash);
        byte[] actual = Derive(clientHash, Convert.FromBase64String(PasswordSalt));
        return CryptographicOperations.FixedTimeEquals(expected, actual);
    }

    private static byte[] Derive(string clientHash, byte[] salt) =>
        Rfc2898DeriveBytes.Pbkdf2(clientHash, salt, 20000, HashAlgorithmName.SHA256, 32);
}

internal sealed class DeviceRecord
{
    public string Esn { get; set; } = "";
    public int CustomerId { get; set; }
    public string Sku { get; set; } = "";
    public DateTime RegisteredUtc { get; set; }
}

internal sealed class Bag
{
    public int Id { get; set; }
    public string Name { get; set; } = "";
    public int IsDefault { get; set; } = 1;
    public int Active { get; set; } = 1;
    public List<BagClub> Clubs { get; set; } = new();
}

internal sealed class BagClub
{
    public int Id { get; set; }
    public string Rfid { get; set; } = "";
    /// <summary>The client's club type id (e.g. what ClubInfo.ClubId holds).</summary>
    public string Type { get; set; } = "";
    public int Range { get; set; }
    /// <summary>1..14 in the bag, 0 or above 14 out of it; null when never given.</summary>
    public int? Slot { get; set; }
    public string AltBrand { get; set; } = "";
    public string AltModel { get; set; } = "";
    /// <summary>Server clock (see StandInServer.ServerClockNow) at the club's last change.</summary>
    public long LastModified { get; set; }
}

/// <summary>A password reset the server was asked for.</summary>
public sealed class ResetRequest
{
    /// <summary>What the client sent (its "username" parameter, an e-mail in the app).</summary>
    public string Requested { get; set; } = "";
    public string Email { get; set; } = "";
    public string UserName { get; set; } = "";
    public int CustomerId { get; set; }
    public DateTime RequestedUtc { get; set; }
}
