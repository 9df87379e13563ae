// Stand-in for the game's web server (accounts, rankings, notice, prize draw, card activation): in memory, plain HTTP/1.1.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using LitJson;

public static partial class GameServer
{
    class User
    {
        public int id, level = 1, exp, winning, point, lucky_draw = NewUserDraws;
        public string openid, nickname, gender, headimgurl, type, password;
    }

    class Record
    {
        public string uuid, gift_name;
        public User user;
        public int status;
    }

    // Rules: see README ("The server stand-in's rules").
    const int NewUserDraws = 1;
    const int BattleExp = 20;
    const int BattlePoint = 10;
    const int RankingSize = 20;
    const int LossWeight = 4;   // each prize weighs 1 against this many losing draws
    const string NoticeUrl = "images/notice/notice.png";
    static readonly string[,] Prizes =
    {
        { "限定角色卡", "images/prizes/card.png" },
        { "卡牌收纳册", "images/prizes/album.png" },
        { "纪念T恤", "images/prizes/tshirt.png" },
        { "对战盘", "images/prizes/board.png" },
    };

    static readonly object gate = new object();
    static Dictionary<string, User> users;
    static Dictionary<string, User> tokens;
    static List<Record> records;
    static HashSet<string> usedEnvelopes;
    static Random rng;
    static TcpListener listener;
    static Thread acceptThread;
    static bool log;

    public static void Main(string[] args)
    {
        string setting = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        int port = string.IsNullOrEmpty(setting) ? 8028 : int.Parse(setting);
        log = true;
        Start(port);
        Console.WriteLine("GameServer listening on " + port);
        Thread.Sleep(Timeout.Infinite);
    }

    public static void Start(int port)
    {
        Stop();
        string seed = Environment.GetEnvironmentVariable("GAME_SERVER_SEED");
        lock (gate)
        {
            users = new Dictionary<string, User>();
            tokens = new Dictionary<string, User>();
            records = new List<Record>();
            usedEnvelopes = new HashSet<string>();
            rng = string.IsNullOrEmpty(seed) ? new Random() : new Random(int.Parse(seed));
        }
        TcpListener l = new TcpListener(IPAddress.Any, port);
        l.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        l.Start();
        listener = l;
        acceptThread = new Thread(() => Accept(l)) { IsBackground = true, Name = "GameServer" };
        acceptThread.Start();
    }

    public static void Stop()
    {
        if (listener == null)
        {
            return;
        }
        listener.Stop();
        acceptThread.Join(2000);
        listener = null;
        acceptThread = null;
    }

    // One reply per request, computed from the request and the state held, under one lock.
    static Reply Handle(Request r)
    {
        string p = r.Path.ToLowerInvariant();
        if (p.EndsWith(".png") || p.EndsWith(".jpg") || p.EndsWith(".jpeg"))
        {
            return new Reply { Type = "image/png", Body = Convert.FromBase64String(BlankPng) };
        }
        lock (gate)
        {
            User me;
            tokens.TryGetValue(r.Token ?? string.Empty, out me);
            switch (p)
            {
                case "/api/users/register": return Json(Register(r));
                case "/api/users/auth": return Json(Auth(r));
                case "/api/users/getuserinfo":
                    return Json(me == null ? Refused("401", "登录已失效，请重新登录") : Obj("errcode", "200", "user", UserJson(me)));
                case "/api/getnotice": return Json(Obj("url", NoticeUrl));
                case "/api/getlevelranking": return Json(Ranking(me, "level", u => u.level));
                case "/api/getwinningranking": return Json(Ranking(me, "winning", u => u.winning));
                case "/api/getpointranking": return Json(Ranking(me, "point", u => u.point));
                case "/api/users/exp_change_request": return Json(ExpChange(r, me));
                case "/api/users/get_activation_data": return Json(Arr());
                case "/api/users/activation":
                    // Card activation is a purchase check: it is always refused.
                    return Json(Obj("errcode", 1, "errmsg", "激活失败：该激活码无效"));
                case "/api/prizes/get_all_gifts":
                    JsonData gifts = Arr();
                    for (int i = 0; i < Prizes.GetLength(0); i++)
                    {
                        gifts.Add(Obj("pic", Prizes[i, 1], "name", Prizes[i, 0]));
                    }
                    return Json(gifts);
                case "/api/prizes": return Json(Draw(me));
                case "/api/users/get_draw_times": return Json(DrawTimes(r, me));
                case "/api/users/get_my_gifts":
                    JsonData mine = Arr();
                    foreach (Record rec in records.Where(x => x.user == me))
                    {
                        mine.Add(Obj("gift_name", rec.gift_name, "uuid", rec.uuid, "status", rec.status));
                    }
                    return Json(mine);
                case "/api/users/receive_prize": return Json(ReceivePrize(r, me));
            }
        }
        return new Reply { Status = 404, Type = "application/json; charset=utf-8", Body = Utf8(Obj("errcode", 404, "errmsg", "no such endpoint: " + r.Path).ToJson()) };
    }

    static JsonData Register(Request r)
    {
        string openid = r.Field("openid"), password = r.Field("password");
        if (openid == string.Empty || password == string.Empty)
        {
            return Refused("422", "缺少openid或password");
        }
        if (users.ContainsKey(openid))
        {
            return Refused("400", "用户已存在");
        }
        users[openid] = new User
        {
            id = users.Count + 1, openid = openid, password = password, nickname = r.Field("nickname"),
            gender = r.Field("gender"), headimgurl = r.Field("headimgurl"), type = r.Field("type"),
        };
        return Obj("errcode", "200", "errmsg", "注册成功");
    }

    static JsonData Auth(Request r)
    {
        User u;
        if (!users.TryGetValue(r.Field("openid"), out u))
        {
            return Refused("404", "用户不存在");
        }
        if (u.password != r.Field("password"))
        {
            return Refused("401", "密码错误");
        }
        string token = Hex(16);
        tokens[token] = u;
        return Obj("errcode", "200", "access_token", token);
    }

    static JsonData Ranking(User me, string field, Func<User, int> value)
    {
        if (me == null)
        {
            return Obj("errcode", "401", "errmsg", "登录已失效，请重新登录", "Rankings", Arr(), "myRanking", 0);
        }
        List<User> sorted = users.Values.OrderByDescending(value).ThenByDescending(u => u.exp).ThenBy(u => u.id).ToList();
        JsonData rows = Arr();
        foreach (User u in sorted.Take(RankingSize))
        {
            rows.Add(Obj(field, value(u), "headimgurl", u.headimgurl, "nickname", u.nickname, "openid", u.openid));
        }
        return Obj("errcode", "200", "Rankings", rows, "myRanking", sorted.IndexOf(me) + 1);
    }

    // The envelope is RSA under the game's public key and this server holds no private key, so
    // the action (battle_win / battle_lose) cannot be read: every accepted result earns the same.
    static JsonData ExpChange(Request r, User me)
    {
        if (me == null)
        {
            return Refused("401", "登录已失效，请重新登录");
        }
        if (!TakeEnvelope(r.Field("data")))
        {
            return Refused("403", "无效的请求数据");
        }
        me.exp += BattleExp;
        me.point += BattlePoint;
        while ((me.level + 1) * me.level * 25 <= me.exp)
        {
            me.level++;   // Formula.LevelToExp(level) = level * (level - 1) * 25
        }
        return Obj("errcode", "200", "exp", BattleExp, "point", BattlePoint, "user", UserJson(me));
    }

    static JsonData Draw(User me)
    {
        if (me == null || me.lucky_draw <= 0)
        {
            return Obj("errcode", me == null ? 401 : 403, "errmsg", me == null ? "登录已失效，请重新登录" : "您的抽奖机会已用完!",
                "uuid", "", "gift_name", "", "pic", "");
        }
        me.lucky_draw--;
        int pick = rng.Next(Prizes.GetLength(0) + LossWeight);
        if (pick >= Prizes.GetLength(0))
        {
            return Obj("errcode", 0, "errmsg", "未中奖", "uuid", "", "gift_name", "", "pic", "");
        }
        byte[] b = new byte[16];
        rng.NextBytes(b);
        Record rec = new Record { uuid = new Guid(b).ToString(), gift_name = Prizes[pick, 0], user = me };
        records.Add(rec);
        return Obj("errcode", 0, "errmsg", "中奖", "uuid", rec.uuid, "gift_name", rec.gift_name, "pic", Prizes[pick, 1]);
    }

    static JsonData DrawTimes(Request r, User me)
    {
        if (me == null)
        {
            return Obj("errcode", 401, "errmsg", "登录已失效，请重新登录");
        }
        if (!TakeEnvelope(r.Field("data")))
        {
            return Obj("errcode", 1, "errmsg", "无效的抽奖码");
        }
        me.lucky_draw++;
        return Obj("errcode", 0, "errmsg", "获得一次抽奖机会");
    }

    static JsonData ReceivePrize(Request r, User me)
    {
        if (me == null)
        {
            return Obj("errcode", 401, "errmsg", "登录已失效，请重新登录");
        }
        Record rec = records.FirstOrDefault(x => x.user == me && x.status == 0);
        if (rec == null)
        {
            return Obj("errcode", 1, "errmsg", "没有可领取的奖品");
        }
        if (!TakeEnvelope(r.Field("data")))
        {
            return Obj("errcode", 1, "errmsg", "领奖信息无效");
        }
        rec.status = 1;
        return Obj("errcode", 0, "errmsg", "领取成功！奖品“" + rec.gift_name + "”将寄往您填写的地址");
    }

    // A valid envelope is Base64 of exactly one 128-byte RSA block, not seen before.
    static bool TakeEnvelope(string data)
    {
        try
        {
            return Convert.FromBase64String(data.Replace(' ', '+')).Length == 128 && usedEnvelopes.Add(data);
        }
        catch (FormatException)
        {
            return false;
        }
    }

    static JsonData UserJson(User u)
    {
        return Obj("id", u.id, "level", u.level, "lucky_draw", u.lucky_draw, "exp", u.exp, "winning", u.winning, "point", u.point);
    }

    static JsonData Refused(string errcode, string errmsg)
    {
        return Obj("errcode", errcode, "errmsg", errmsg);
    }

    static JsonData Obj(params object[] kv)
    {
        JsonData d = new JsonData();
        d.SetJsonType(JsonType.Object);
        for (int i = 0; i < kv.Length; i += 2)
        {
            d[(string)kv[i]] = kv[i + 1] as JsonData ?? new JsonData(kv[i + 1]);
        }
        return d;
    }

    static JsonData Arr()
    {
        JsonData d = new JsonData();
        d.SetJsonType(JsonType.Array);
        return d;
    }

    static string Hex(int bytes)
    {
        byte[] b = new byte[bytes];
        rng.NextBytes(b);
        return string.Concat(b.Select(x => x.ToString("x2")));
    }
}
