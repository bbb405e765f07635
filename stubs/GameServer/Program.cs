// Stand-in for the game's server: users, sessions, rankings, coupons and the purchase check that UserController posts to.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace GameServer;

// Field names as the game's protocol classes (pUser, pFriend, pBase/pCoupon/pCheckExist/pIAP) have them.
public class User { public string Name, UserID, Locale, GoogleID, FacebookID, PictureURL, Data; public long Session, Money; public int LoginType, Gem, Ranking; }
public class Friend { public string UserID, FacebookID; }
public class Coupon { public int Gem, Roll; }
public class Req { public User User = new(); public List<Friend> Friends; public int RankingType, LoginType; public string Locale, Code, UserID, Package, PurchaseToken, SubscriptionID; }

// Null strings read and written as "", as the game's JsonUtility expects.
class NoNull : JsonConverter<string>
{
    public override bool HandleNull => true;
    public override string Read(ref Utf8JsonReader r, Type t, JsonSerializerOptions o) => r.TokenType == JsonTokenType.Null ? "" : r.GetString();
    public override void Write(Utf8JsonWriter w, string v, JsonSerializerOptions o) => w.WriteStringValue(v ?? "");
}

public static class Server
{
    static readonly JsonSerializerOptions Opts = new() { IncludeFields = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, Converters = { new NoNull() } };
    static bool Eq(string a, string b) => !string.IsNullOrEmpty(a) && a == b;

    public static WebApplication Build(string[] args)
    {
        var b = WebApplication.CreateSlimBuilder(args);
        b.Logging.SetMinimumLevel(LogLevel.Warning);
        if (b.Configuration["urls"] == null) b.WebHost.UseUrls("http://127.0.0.1:5080");
        var app = b.Build();
        var users = new List<User>();
        var redeemed = new HashSet<(string, string)>();
        var coupons = JsonSerializer.Deserialize<Dictionary<string, Coupon>>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "coupons.json")), Opts);

        void On(string path, Func<Req, object> answer) => app.MapPost(path, async c =>
        {
            var q = await JsonSerializer.DeserializeAsync<Req>(c.Request.Body, Opts);
            q.User ??= new User();
            object a;
            lock (users) a = answer(q);
            c.Response.ContentType = "application/json";
            await c.Response.WriteAsync(JsonSerializer.Serialize(a, Opts));
        });
        object Answer(Req q, User u, bool valid)
        {
            var f = q.Friends ?? new List<Friend>();
            var locale = string.IsNullOrEmpty(q.Locale) ? u.Locale : q.Locale;
            var ranking = users.Where(x => q.RankingType switch
                {
                    0 => x == u || f.Any(y => Eq(y.FacebookID, x.FacebookID) || Eq(y.UserID, x.UserID)),
                    2 => (x.Locale ?? "") == (locale ?? ""),
                    _ => true
                }).OrderByDescending(x => x.Money)
                .Select((x, i) => new { x.Name, x.UserID, x.Locale, x.PictureURL, x.Money, Ranking = i + 1 }).ToList();
            var friends = f.Select(y => new Friend { FacebookID = y.FacebookID, UserID = users.Find(x => Eq(y.FacebookID, x.FacebookID))?.UserID ?? y.UserID }).ToList();
            return new { Valid = valid, User = u, q.RankingType, Ranking = ranking, Friends = friends, Locale = locale };
        }
        User Login(Req q, bool signup)
        {
            var u = signup ? null : users.Find(x => Eq(q.User.UserID, x.UserID)) ?? users.Find(x => Eq(q.User.GoogleID, x.GoogleID)) ?? users.Find(x => Eq(q.User.FacebookID, x.FacebookID));
            if (u == null) { u = q.User; u.UserID = Guid.NewGuid().ToString("N")[..12]; users.Add(u); }
            u.Session = Random.Shared.NextInt64(1, 1L << 53);
            return u;
        }
        object Update(Req q, bool store)
        {
            var u = users.Find(x => Eq(q.User.UserID, x.UserID));
            var valid = u != null && u.Session == q.User.Session;
            if (valid && store) users[users.IndexOf(u)] = u = q.User;
            return Answer(q, u ?? q.User, valid);
        }

        On("/user/signup", q => Answer(q, Login(q, true), true));
        On("/user/login", q => Answer(q, Login(q, false), true));
        On("/user/update", q => Update(q, true));
        On("/user/update/score", q => Update(q, true));
        On("/ranking", q => Update(q, false));
        On("/user/exist", q =>
        {
            var u = users.Find(x => Eq(q.UserID, q.LoginType == 3 ? x.GoogleID : x.FacebookID));
            return new { Valid = true, q.LoginType, UserID = u?.UserID ?? q.UserID, IsNew = u == null };
        });
        On("/user/coupon", q =>
        {
            var c = coupons.GetValueOrDefault(q.Code ?? "");
            return new { Valid = true, q.User, q.Code, Message = "", Result = c != null && redeemed.Add((q.User.UserID, q.Code)), Gem = c?.Gem ?? 0, Roll = c?.Roll ?? 0, InAppPurchaseItem = "" };
        });
        On("/iap/google", q => new { Valid = true, q.Package, q.PurchaseToken, q.SubscriptionID, Result = 0, ConsumptionState = 0, PurchaseTimeMillis = 0L });
        return app;
    }
}

public static class Program
{
    public static void Main(string[] args)
    {
        var app = Server.Build(args);
        app.Start();
        Console.WriteLine("Game server stand-in listening on " + string.Join(", ", app.Urls));
        app.WaitForShutdown();
    }
}
