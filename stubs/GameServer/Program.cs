// Stand-in for the game's server: a small HTTP server reached as a proxy, all state kept in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;

// Own options are taken out of args; the rest (e.g. --urls) goes to the host builder.
string version = "1.0";
string notice = "";
bool maintenance = false;
var bans = new HashSet<string>();
var rest = new List<string>();
for (int i = 0; i < args.Length; i++)
{
    if (args[i] == "--version" && i + 1 < args.Length) version = args[++i];
    else if (args[i] == "--notice" && i + 1 < args.Length) notice = args[++i];
    else if (args[i] == "--maintenance") maintenance = true;
    else if (args[i] == "--ban" && i + 1 < args.Length) bans.Add(args[++i]);
    else rest.Add(args[i]);
}

const string TimeFormat = "yyyy-MM-dd HH:mm:ss";
const int MaxStamina = 10;
var recoveryStep = TimeSpan.FromMinutes(5);

var sync = new object();
var handedOutTimes = new List<string>();                 // every time string given by c_server_time
var stamina = new Dictionary<string, Stamina>();          // per uid
var results = new Dictionary<long, List<long>>();         // stage -> tp of every posted result

var app = WebApplication.CreateBuilder(rest.ToArray()).Build();

// Maintenance applies to host api.example only; c_version_get stays reachable.
app.Use(async (ctx, next) =>
{
    if (maintenance && ctx.Request.Host.Host == "api.example" && ctx.Request.Path != "/runner/c_version_get")
    {
        ctx.Response.ContentType = "text/plain; charset=utf-8";
        await ctx.Response.WriteAsync("MAINTENANCE");
        return;
    }
    await next();
});

app.MapGet("/runner/c_notice", () => notice);
app.MapGet("/runner/c_version_get", () => version);
app.MapGet("/runner/c_maintenance", () => maintenance ? "MAINTENANCE" : "");
app.MapGet("/runner/c_server_time", () =>
{
    string now = DateTime.Now.ToString(TimeFormat, CultureInfo.InvariantCulture);
    lock (sync) { if (!handedOutTimes.Contains(now)) handedOutTimes.Add(now); }
    return now;
});

app.MapPost("/runner/c_user_stamina", async (HttpRequest req) =>
{
    var form = await Form(req);
    string uid = form["uid"];
    if (Refusal(uid) is string refusal) return refusal;
    lock (sync)
    {
        var s = GetStamina(uid);
        return "[{\"befor_stamina\":" + s.Count + ",\"last_ecovery_time\":\""
            + s.Last.ToString(TimeFormat, CultureInfo.InvariantCulture) + "\"}]";
    }
});

app.MapPost("/runner/c_user_stamina/stamina_use", async (HttpRequest req) =>
{
    var form = await Form(req);
    string uid = form["uid"];
    if (Refusal(uid) is string refusal) return refusal;
    lock (sync)
    {
        var s = GetStamina(uid);
        if (s.Count <= 0) return "NG";
        if (s.Count >= MaxStamina) s.Last = DateTime.Now;
        s.Count--;
        return "0";
    }
});

app.MapPost("/runner/c_develop_user/user_stamina_update", async (HttpRequest req) =>
{
    var form = await Form(req);
    string uid = form["uid"];
    if (string.IsNullOrEmpty(uid) || !int.TryParse(form["recovery"], out int recovery)) return "NG";
    lock (sync) { GetStamina(uid).Count = recovery; }
    return "0";
});

app.MapPost("/runner/c_result", async (HttpRequest req) =>
{
    var form = await Form(req);
    string uid = form["uid"];
    if (Refusal(uid) is string refusal) return refusal;
    string[] salts;
    lock (sync) { salts = handedOutTimes.ToArray(); }
    for (int i = salts.Length - 1; i >= 0; i--)
    {
        string stage = Decrypt(salts[i], form["stg_type"]);
        string tpText = Decrypt(salts[i], form["tp"]);
        if (long.TryParse(stage, out long stg) && long.TryParse(tpText, out long tp))
        {
            lock (sync)
            {
                if (!results.TryGetValue(stg, out var list)) results[stg] = list = new List<long>();
                int rank = 1;
                foreach (long other in list) if (other > tp) rank++;
                list.Add(tp);
                return rank.ToString(CultureInfo.InvariantCulture);
            }
        }
    }
    return "NG";
});

app.MapPost("/runner/c_game_over", () => "0");

app.Run();

// NG for a missing uid, BAN for a banned one, else null.
string Refusal(string uid) => string.IsNullOrEmpty(uid) ? "NG" : bans.Contains(uid) ? "BAN" : null;

// Caller holds the lock. Gives one point back per full 5 minutes while below the maximum.
Stamina GetStamina(string uid)
{
    var now = DateTime.Now;
    if (!stamina.TryGetValue(uid, out var s)) stamina[uid] = s = new Stamina { Count = MaxStamina, Last = now };
    while (s.Count < MaxStamina && now - s.Last >= recoveryStep)
    {
        s.Count++;
        s.Last += recoveryStep;
    }
    return s;
}

static async Task<IFormCollection> Form(HttpRequest req) =>
    req.HasFormContentType ? await req.ReadFormAsync() : FormCollection.Empty;

// Field = 5 random chars + EncryptRJ128(salt, "", value) + 5 random chars. Returns null when it does not decrypt.
static string Decrypt(string salt, string field)
{
    if (field == null || field.Length <= 10) return null;
    try
    {
        byte[] cipher = Convert.FromBase64String(field.Substring(5, field.Length - 10));
        byte[] d = Rfc2898DeriveBytes.Pbkdf2(Array.Empty<byte>(), Encoding.UTF8.GetBytes(salt), 1000, HashAlgorithmName.SHA1, 48);
        using var aes = Aes.Create();
        aes.Key = d[..32];
        aes.IV = d[32..48];
        aes.Mode = CipherMode.CBC;
        aes.Padding = PaddingMode.PKCS7;
        using var dec = aes.CreateDecryptor();
        return Encoding.UTF8.GetString(dec.TransformFinalBlock(cipher, 0, cipher.Length));
    }
    catch (Exception) { return null; }
}

class Stamina
{
    public int Count;
    public DateTime Last;
}
