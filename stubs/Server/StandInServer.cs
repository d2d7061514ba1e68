// Stand-in for the app's account/equipment server: the wire contract, the server's public face and the request dispatch.
//
// WIRE CONTRACT (WebService in src/ is written to match this exactly)
// --------------------------------------------------------------------
// Request:  POST http://127.0.0.1:<port>/<RequestName>
//           <RequestName> is the ServerRequest enum member name exactly as the client spells it
//           (case matters: "kValidateEmailExists", "KValidateUserName").
//           Body: application/x-www-form-urlencoded, exactly the Dictionary<string,string> the
//           client builds for the call, each key and value form-encoded (FormUrlEncodedContent or
//           Uri.EscapeDataString). The server decodes once ('+' and %XX). Values the client itself
//           pre-encodes with "%20" (names, address, lead source on CreateAccount) therefore arrive
//           as "%20"; the server turns those back into spaces.
//           "dev", "platform", "v" and "device" are accepted and ignored.
// Reply:    always HTTP 200, Content-Type application/json, body
//              {"success":bool,"code":int,"message":string,"data":<value>}
//           <value> is exactly what the client reads as WebServiceResponse.Data; on failure it is {}.
//           code 0 is success. A connection failure is the client's own Code=-1.
//
// Codes:    3001 session missing/unknown (every request that carries "session")
//           1001 unknown user / e-mail      1002 wrong password
//           1010 missing or empty parameter 1011 e-mail not valid
//           1134 e-mail already registered  1135 user name already taken   1136 nickname taken
//           1201 account data already exists (message contains "already exist")
//           1202 account data does not exist (message contains "does not exist")
//           1203 account data not readable
//           1019 ESN unknown to the server  1060 device already registered to this user
//           1061 device registered to another user
//           2001 friend session unknown     2002 an account can't befriend itself
//           2003 not in the friend list
//           4001 bag not found for this account   4002 club type not in the bag   4003 bag data not readable
//           400 body not readable   404 unknown request name   405 method is not POST   500 stand-in fault
//
// Requests (parameters → reply data):
//   CreateAccount   username, hashed_pw, email, gender, firstname, lastname, dexterity, nickname
//                   [country, phone_number, lead_source, shipping_address1, shipping_address2,
//                   shipping_city, shipping_state, shipping_postal_code]
//                   → {"session-guid":string, "customerid":int}
//   AuthUser        username (user name, nickname or e-mail, any case), hashedpw
//                   → {"session-guid":string, "customerid":int}
//   GetInfo         session → {"customerid":"<digits>" (a string: UserLoginProcess reads it as a string
//                   and int.Parses it), "username", "email", "nickname", "firstname", "lastname",
//                   "gender", "dexterity", "country", "phone_number", "lead_source",
//                   "shipping_address1", "shipping_address2", "shipping_city", "shipping_state",
//                   "shipping_postal_code" (strings), "status":string (the last status text
//                   SetAccountData sent, absent before),
//                   "partner-keys":{"dalvirel-id":string},
//                   "dalvirel_app_settings":<the object last stored by SetAccountData> (only once stored)}
//   PasswordReset   username (the e-mail the user typed; a user name or nickname also matches)
//                   → {} ; the request is recorded (StandInServer.ResetRequests)
//   SetAccountData  session, data = JSON text {"data":<user record object, or that object as JSON text>},
//                   status (user.Status.ToString(), kept as text) → {} . The record's "Action"/"action" field: "add" fails with
//                   1201 "... already exists" when a record is stored, "update" fails with 1202
//                   "... does not exist" when none is; otherwise the record and status are stored.
//                   Success has an empty message so AccountApi stops; a bad session is 3001.
//   ChangeNickname  session, new_nickname, hashedpw (checked against the account), platform, v
//                   → {"nickname":string}
//   kValidateEmailExists  email → {"exists":bool}
//   KValidateUserName     username → {"doesUserExist":bool} (matches user names and nicknames)
//   GetFriends      session → {"friends":[{"partner-keys":{"dalvirel-id"}, "email", "username",
//                   "firstName", "lastName", "nickname"}]}
//   AddFriend       session, friendsessionid (the friend's own session) → {"friends":[...]} as above
//   DeleteFriend    session, dalvirel-id (the friend's) → {"friends":[...]} as above
//   RegisterMobile  session, esn, sku → {"customerid":int, "esn":string}
//   GetCustomerEsns session → {"data":{"COLUMNS":["CUSTOMERID","ESN","SKU"],
//                   "DATA":[[int,"esn","sku"],...]}}  (MasterLoginProcess reads row[1])
//   GetBag          session, [bagId] → <bag> (the bag itself, not wrapped). In all bag requests a
//                   bagId above 0 must be one of the account's bags (else 4001); absent or 0 means
//                   the account's default bag, made empty ("My Bag") the first time it is asked for.
//   UpdateBag       session, data = JSON text {"id","name","is_default","active","clubs":[{"type",
//                   "range","id","rfid","slot","alt_brand","alt_model","last_modified"}]}
//                   → {"data":<bag>}
//   AddClubToBag    session, bagId, type, yardage, slot, brand, model → {"data":<bag>}
//   DeleteClubFromBag session, bagId, type → {"data":<bag>}
//   AddKnownEsn     esn → {"esn":string}   (stand-in only: tells the server a device's ESN exists)
//
//   <bag> = {"id":int, "name":string, "is_default":int, "active":int,
//            "clubs":{"0":<club>, "1":<club>, ...}}   (an object keyed by index, as EquipmentApi reads it;
//            ordered by slot, clubs without a slot last)
//   <club> = {"id":int, "rfid":string, "type":string, "range":int, "alt_brand":string,
//             "alt_model":string, "slot":int (absent when unknown), "last_modified":int}
//   last_modified is the server clock in seconds: Unix time + 4 hours (ServerClockOffsetSeconds),
//   which OldApiClubModel.LastModified() takes off again. The server stamps a club when it is added
//   or changes (type, slot, brand, model, range); a club sent unchanged keeps its stamp.
//
// ESNs: the server registers only ESNs it knows. An ESN becomes known by GOLF_SERVER_KNOWN_ESNS
// (Program), AddKnownEsn (this class), the AddKnownEsn request, or the data file's KnownEsns list.
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Server;

/// <summary>
/// The account/equipment server stand-in: a small HTTP server on 127.0.0.1 that keeps accounts,
/// sessions, friends, devices and club bags, and answers each request from that state.
/// </summary>
public sealed partial class StandInServer : IDisposable
{
    /// <summary>The client subtracts four hours from every club last_modified (OldApiClubModel.LastModified).</summary>
    public const long ServerClockOffsetSeconds = 4 * 3600;

    private readonly object _gate = new();
    private readonly ServerState _state;
    private TcpListener? _listener;
    private CancellationTokenSource? _stopping;
    private Task? _acceptLoop;
    private readonly HashSet<TcpClient> _connections = new();

    /// <param name="dataFile">JSON file to load the state from and save it to after every change; null keeps it in memory.</param>
    public StandInServer(string? dataFile = null)
    {
        DataFile = dataFile;
        _state = dataFile != null ? ServerState.Load(dataFile) : new ServerState();
    }

    public string? DataFile { get; }

    /// <summary>The port actually bound (0 until started).</summary>
    public int Port { get; private set; }

    /// <summary>"http://127.0.0.1:&lt;port&gt;/"; a request goes to BaseUrl + request name.</summary>
    public string BaseUrl => $"http://127.0.0.1:{Port}/";

    public bool IsRunning => _listener != null;

    /// <summary>Password resets asked for so far, oldest first.</summary>
    public IReadOnlyList<ResetRequest> ResetRequests
    {
        get { lock (_gate) return _state.ResetRequests.ToList(); }
    }

    /// <summary>ESNs the server will register.</summary>
    public IReadOnlyList<string> KnownEsns
    {
        get { lock (_gate) return _state.KnownEsns.ToList(); }
    }

    /// <summary>Makes a device's ESN known, so RegisterMobile accepts it.</summary>
    public void AddKnownEsn(string esn)
    {
        if (string.IsNullOrWhiteSpace(esn))
            throw new ArgumentException("An ESN is required.", nameof(esn));
        lock (_gate)
        {
            if (AddKnownEsnLocked(esn.Trim()))
                SaveLocked();
        }
    }

    /// <summary>Binds 127.0.0.1:<paramref name="port"/> (0 picks a free port, see <see cref="Port"/>) and starts serving.</summary>
    public void Start(int port)
    {
        if (_listener != null)
            throw new InvalidOperationException("The server is already running.");
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        _listener = listener;
        Port = ((IPEndPoint)listener.LocalEndpoint).Port;
        _stopping = new CancellationTokenSource();
        _acceptLoop = AcceptLoop(listener, _stopping.Token);
    }

    /// <summary>Stops listening and closes open connections. The state stays (and stays saved).</summary>
    public void Stop()
    {
        var listener = _listener;
        if (listener == null)
            return;
        _listener = null;
        _stopping!.Cancel();
        listener.Stop();
        lock (_connections)
        {
            foreach (var c in _connections)
                c.Dispose();
            _connections.Clear();
        }
        try { _acceptLoop?.Wait(TimeSpan.FromSeconds(5)); } catch (AggregateException) { }
        _stopping.Dispose();
        _stopping = null;
        Port = 0;
    }

    public void Dispose() => Stop();

    /// <summary>Answers one request as the HTTP loop does; returns the reply body (JSON text).</summary>
    public string Handle(string requestName, IReadOnlyDictionary<string, string> parameters)
    {
        Reply reply;
        lock (_gate)
        {
            var p = new Params(parameters);
            try
            {
                reply = Dispatch(requestName, p);
            }
            catch (MissingParameterException e)
            {
                reply = Fail(1010, $"Missing parameter: {e.Name}");
            }
            catch (Exception e)
            {
                reply = Fail(500, $"Server stand-in error: {e.Message}");
            }
            if (reply.Changed)
                SaveLocked();
        }
        return reply.ToJson();
    }

    private Reply Dispatch(string name, Params p) => name switch
    {
        "CreateAccount" => CreateAccount(p),
        "AuthUser" => AuthUser(p),
        "GetInfo" => GetInfo(p),
        "PasswordReset" => PasswordReset(p),
        "SetAccountData" => SetAccountData(p),
        "ChangeNickname" => ChangeNickname(p),
        "kValidateEmailExists" => ValidateEmailExists(p),
        "KValidateUserName" => ValidateUserName(p),
        "GetFriends" => GetFriends(p),
        "AddFriend" => AddFriend(p),
        "DeleteFriend" => DeleteFriend(p),
        "RegisterMobile" => RegisterMobile(p),
        "GetCustomerEsns" => GetCustomerEsns(p),
        "GetBag" => GetBag(p),
        "UpdateBag" => UpdateBag(p),
        "AddClubToBag" => AddClubToBag(p),
        "DeleteClubFromBag" => DeleteClubFromBag(p),
        "AddKnownEsn" => AddKnownEsnRequest(p),
        _ => Fail(404, $"Unknown request: {name}"),
    };

    private void SaveLocked()
    {
        if (DataFile != null)
            _state.Save(DataFile);
    }

    private bool AddKnownEsnLocked(string esn)
    {
        if (_state.KnownEsns.Any(e => string.Equals(e, esn, StringComparison.OrdinalIgnoreCase)))
            return false;
        _state.KnownEsns.Add(esn);
        return true;
    }

    /// <summary>Seconds on the server clock the client expects: Unix time plus four hours.</summary>
    private static long ServerClockNow() => DateTimeOffset.UtcNow.ToUnixTimeSeconds() + ServerClockOffsetSeconds;

    // ---------------------------------------------------------------- replies and parameters

    private sealed record Reply(bool Success, int Code, string Message, JsonNode Data, bool Changed)
    {
        /// <summary>Plain UTF-8 JSON: only what JSON itself requires is escaped.</summary>
        private static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public string ToJson() => new JsonObject
        {
            ["success"] = Success,
            ["code"] = Code,
            ["message"] = Message,
            ["data"] = Data,
        }.ToJsonString(Plain);
    }

    private static Reply Ok(JsonNode? data = null, bool changed = false) => new(true, 0, "", data ?? new JsonObject(), changed);

    private static Reply Fail(int code, string message) => new(false, code, message, new JsonObject(), false);

    private static Reply BadSession() => Fail(3001, "Session is not valid. Please log in again.");

    private sealed class MissingParameterException(string name) : Exception(name)
    {
        public string Name { get; } = name;
    }

    private sealed class Params(IReadOnlyDictionary<string, string> values)
    {
        public string? Get(string key) => values.TryGetValue(key, out var v) ? v : null;

        /// <summary>A parameter that must be present and not empty.</summary>
        public string Required(string key)
        {
            string? v = Get(key);
            if (string.IsNullOrWhiteSpace(v))
                throw new MissingParameterException(key);
            return v;
        }

        public string Optional(string key) => Get(key) ?? "";

        public int? Int(string key) =>
            int.TryParse(Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int v) ? v : null;
    }
}
