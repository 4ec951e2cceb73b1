// Stand-in for the app's backend: the routes that the client calls (POST /{stage}/{service}/{method},
// JSON as the client's DTOs write it), state in memory, errors as HTTP 400 with the code as body.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

var app = WebApplication.CreateBuilder(args).Build();
var state = new State();
app.MapPost("/{stage}/{service}/{method}", async (string service, string method, HttpRequest req) =>
{
    var body = await JsonNode.ParseAsync(req.Body) as JsonObject ?? new JsonObject();
    try { lock (state) return Results.Json(state.Handle(service + "/" + method, body)); }
    catch (Fail f) { return Results.Text(f.Message, statusCode: f.Message == "" ? 404 : 400); }
});
app.Run();

class Fail(string code) : Exception(code);
record Msg(long Id, string From, string Text, long Time, string Type);
class Install { public string Phone, Code; public bool Verified; }
class User
{
    public long Balance = 10;
    public int Registrations;
    public string Key, Push;
    public HashSet<string> Book = new();
    public Dictionary<string, DateTime> Interests = new();
    public List<Msg> Pending = new();
}

class State
{
    readonly Dictionary<string, User> users = new();
    readonly Dictionary<string, Install> installs = new();
    readonly Dictionary<string, string> sessions = new(); // session id -> install id
    long seq;

    static string Str(JsonObject b, string k) => b[k]?.ToString();
    static string[] StrList(JsonObject b, string k) => b[k] is JsonArray a ? a.Select(x => x?.ToString()).ToArray() : [];
    static string NewId() => Guid.NewGuid().ToString("N");
    static long Now() => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

    User UserOf(string phone) => users.TryGetValue(phone, out var u) ? u : users[phone] = new User();
    bool Verified(string phone) => installs.Values.Any(i => i.Phone == phone && i.Verified);
    bool Live(string from, string to) => UserOf(from).Interests.TryGetValue(to, out var t) && t > DateTime.UtcNow;

    Install InstallOf(JsonObject b) =>
        installs.TryGetValue(Str(b, "installId") ?? "", out var i) ? i : throw new Fail("E_LOGIN_FAILED");

    string Me(JsonObject b) =>
        sessions.TryGetValue(Str(b, "session") ?? "", out var id) ? installs[id].Phone : throw new Fail("E_SESSION_EXPIRED");

    void Deliver(string to, string from, string text, string type)
    {
        var u = UserOf(to);
        u.Pending.Add(new Msg(++seq, from, text, Now(), type));
        if (u.Push != null) Console.WriteLine($"Push to {to} ({u.Push}): {(type == "" ? "newMessage" : type)} from {from}");
    }

    public JsonNode Handle(string route, JsonObject b)
    {
        switch (route)
        {
            case "authorization/register":
            {
                var phone = Str(b, "phone");
                if (++UserOf(phone).Registrations > 5) throw new Fail("E_TO_MANY_REGISTRATION_ATTEMPS");
                var id = NewId();
                installs[id] = new Install { Phone = phone, Code = Random.Shared.Next(1000, 10000).ToString() };
                Console.WriteLine($"SMS to {phone}: {installs[id].Code}");
                return new JsonObject { ["installId"] = id };
            }
            case "authorization/confirmBySMS":
            {
                var i = InstallOf(b);
                if (Str(b, "code") != i.Code) throw new Fail("E_INVALID_VERIFICATION_CODE");
                i.Verified = true;
                return new JsonObject { ["success"] = true, ["balance"] = UserOf(i.Phone).Balance.ToString() };
            }
            case "authorization/login":
            {
                var i = InstallOf(b);
                if (!i.Verified) throw new Fail("E_UNAUTHORIZED");
                var iid = Str(b, "installId");
                foreach (var k in sessions.Where(x => x.Value == iid).Select(x => x.Key).ToList()) sessions.Remove(k);
                var id = NewId();
                sessions[id] = iid;
                return new JsonObject { ["session"] = id };
            }
            case "authorization/unregister":
            {
                InstallOf(b);
                var iid = Str(b, "installId");
                installs.Remove(iid);
                foreach (var k in sessions.Where(x => x.Value == iid).Select(x => x.Key).ToList()) sessions.Remove(k);
                return new JsonObject();
            }
        }
        var me = Me(b);
        var u = UserOf(me);
        switch (route)
        {
            case "relationships/updatePhonebook":
                u.Book = StrList(b, "phonebook").Except(StrList(b, "phonesRemoved")).Union(StrList(b, "phonesAdded")).ToHashSet();
                return new JsonObject();
            case "relationships/getFriends":
                return new JsonObject { ["items"] = new JsonArray(u.Book.Where(Verified).Select(p => (JsonNode)p).ToArray()) };
            case "interests/sendInterest":
            {
                var to = Str(b, "phone");
                if (u.Balance <= 0) throw new Fail("E_NOT_ENOUGH_BALANCE");
                u.Balance--;
                u.Interests[to] = DateTime.UtcNow.AddDays(int.Parse(Str(b, "interestPeriodId")));
                Deliver(to, me, "New interest", "newInterest");
                if (Live(to, me))
                {
                    Deliver(to, me, "New connection", "newConnection");
                    Deliver(me, to, "New connection", "newConnection");
                }
                return new JsonObject { ["interest"] = new JsonObject { ["connected"] = Live(to, me), ["expired"] = !Live(me, to) }, ["newBalance"] = u.Balance.ToString() };
            }
            case "interests/removeInterest":
                u.Interests.Remove(Str(b, "phone"));
                return new JsonObject();
            case "messaging/sendMessage":
            {
                var text = Str(b, "messageText");
                Deliver(Str(b, "phoneNumber"), me, text, "");
                return new JsonObject { ["text"] = text, ["datetime"] = Now().ToString(), ["type"] = "" };
            }
            case "messaging/getAllMessages":
                return new JsonObject
                {
                    ["messages"] = new JsonArray(u.Pending.GroupBy(m => m.From).Select(g => (JsonNode)new JsonObject
                    {
                        ["phone"] = g.Key,
                        ["messages"] = new JsonArray(g.Select(m => (JsonNode)new JsonObject
                            { ["text"] = m.Text, ["datetime"] = m.Time.ToString(), ["type"] = m.Type }).ToArray()),
                    }).ToArray()),
                    ["timestamp"] = seq.ToString(),
                };
            case "messaging/removeMessages":
            {
                var ts = long.Parse(Str(b, "timestamp"));
                u.Pending.RemoveAll(m => m.Id <= ts);
                return new JsonObject();
            }
            case "messaging/saveEncryptionKey":
                u.Key = Str(b, "key");
                return new JsonObject { ["success"] = true };
            case "messaging/getEncryptionKey":
                return new JsonObject { ["key"] = UserOf(Str(b, "phone")).Key };
            case "push/registerForPushNotifications":
                u.Push = Str(b, "deviceToken");
                return new JsonObject();
        }
        throw new Fail("");
    }
}
