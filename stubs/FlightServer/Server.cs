// Stand-in for the game's server and the more-games (house ads) server: plain HTTP on 127.0.0.1, state in memory (or a file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using BigGustave;
using TGlib;

namespace FlightServer
{
    public class Server
    {
        const string Sep = "` ";
        const int PageSize = 50;

        class User { public string id, pw, nick; public Dictionary<(int m, int p), int> best = new Dictionary<(int m, int p), int>(); }

        // House games (made up): app_id, image, is_new, android url, ios url.
        static readonly string[][] MoreGames = {
            new[] { "101", "moregame_101.png", "1", "market://details?id=com.example.house.paperglider", "https://apps.example/house/paperglider" },
            new[] { "102", "moregame_102.png", "0", "market://details?id=com.example.house.harbourtug", "https://apps.example/house/harbourtug" },
            new[] { "103", "moregame_103.png", "0", "market://details?id=com.example.house.cloudcourier", "https://apps.example/house/cloudcourier" },
        };
        static readonly string[][] Banners = {
            new[] { "101", "banner_101.png", "market://details?id=com.example.house.paperglider", "https://apps.example/house/paperglider" },
            new[] { "103", "banner_103.png", "market://details?id=com.example.house.cloudcourier", "https://apps.example/house/cloudcourier" },
        };
        static readonly byte[] BlankPng = MakePng(64, 64);

        readonly List<User> users = new List<User>();
        readonly string file;
        HttpListener listener;

        /// <summary>The version check answer; StoreVC accepts "1.0.0" only. A test may set another to get server maintenance.</summary>
        public string Version { get; set; } = "1.0.0";
        /// <summary>Billing: false (always, unless a test's own code sets it) -> verify fails, restore finds nothing.</summary>
        public bool ReceiptsPaid { get; set; }
        public Action<string> Log { get; set; }
        public int Port { get; private set; }
        public string Url => "http://127.0.0.1:" + Port + "/";

        /// <summary>dataDir: optional folder for flightserver.txt (users and best scores); null keeps everything in memory.</summary>
        public Server(string dataDir = null)
        {
            if (string.IsNullOrEmpty(dataDir)) return;
            Directory.CreateDirectory(dataDir);
            file = Path.Combine(dataDir, "flightserver.txt");
            if (!File.Exists(file)) return;
            foreach (var f in File.ReadAllLines(file).Select(l => l.Split('\t')))
            {
                if (f[0] == "U") users.Add(new User { id = f[1], pw = f[2], nick = f[3] });
                else if (f[0] == "S") users.First(u => u.id == f[1]).best[(int.Parse(f[2]), int.Parse(f[3]))] = int.Parse(f[4]);
            }
        }

        public static int FreePort()
        {
            var l = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        public void Start(int port = 8284)
        {
            Port = port;
            listener = new HttpListener();
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "FlightServer" }.Start(listener);
        }

        public void Stop()
        {
            listener?.Close();
            listener = null;
        }

        void Loop(object o)
        {
            var l = (HttpListener)o;
            while (l.IsListening)
            {
                HttpListenerContext c;
                try { c = l.GetContext(); } catch { return; }
                try { Serve(c); } catch (Exception e) { Log?.Invoke("error " + e.Message); }
            }
        }

        void Serve(HttpListenerContext c)
        {
            string path = c.Request.Url.AbsolutePath, body = "", reply;
            string form = new StreamReader(c.Request.InputStream, Encoding.UTF8).ReadToEnd();
            foreach (var kv in form.Split('&'))
                if (kv.StartsWith("weltarel=")) body = TGEncode.Decode(WebUtility.UrlDecode(kv.Substring(9)));
            byte[] bytes;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (name.EndsWith(".png") && MoreGames.Concat(Banners).Any(a => a[1] == name))
            {
                bytes = BlankPng;
                c.Response.ContentType = "image/png";
                reply = "<png>";
            }
            else
            {
                reply = Handle(path, body);
                bytes = Encoding.UTF8.GetBytes(reply ?? "not found");
                c.Response.ContentType = "text/plain; charset=utf-8";
                if (reply == null) c.Response.StatusCode = 404;
            }
            Log?.Invoke(path + " [" + body + "] -> " + reply);
            c.Response.ContentLength64 = bytes.Length;
            c.Response.OutputStream.Write(bytes, 0, bytes.Length);
            c.Response.Close();
        }

        /// <summary>Answers one request: path (ending in the php name the game uses) and the decoded body. Null for an unknown path.</summary>
        public string Handle(string path, string body)
        {
            string[] f = Regex.Split(body ?? "", Sep);
            lock (users)
            {
                try
                {
                    if (path.EndsWith("login/check_version.php")) return Version;
                    if (path.EndsWith("login/register_nickname.php")) return RegisterNickname(body);
                    if (path.EndsWith("mission/register_score.php")) return RegisterScore(f);
                    if (path.EndsWith("info/get_rank_1.php")) return GetRank(f);
                    if (path.EndsWith("in_app/verify_receipt_android.php")) return ReceiptsPaid ? "0" : "1";
                    if (path.EndsWith("in_app/restore_purchases_android.php"))
                        return Restore(Enumerable.Range(0, int.Parse(f[0])).Select(i => f[1 + 2 * i] + "\n" + f[2 + 2 * i]));
                    if (path.EndsWith("in_app/restore_purchases.php"))
                        return Restore(int.Parse(f[0]) > 0 ? f[1].Split(',') : new string[0]);
                    if (path.EndsWith("get_ad_info.php"))
                        return string.Join(Sep, new[] { MoreGames.Length.ToString() }.Concat(MoreGames.SelectMany(a => a))
                            .Append(Banners.Length.ToString()).Concat(Banners.SelectMany(a => a)).Append("get_ad_info_ok"));
                    return null;
                }
                catch (Exception)
                {
                    return "bad_request";
                }
            }
        }

        string RegisterNickname(string nick)
        {
            if (string.IsNullOrWhiteSpace(nick) || nick.Any(char.IsControl) || nick.Contains(Sep)) return "register_nickname_invalid";
            if (users.Any(u => u.nick == nick)) return "register_nickname_duplicate";
            string id;
            do id = RandomText(10); while (users.Any(u => u.id == id));
            var user = new User { id = id, pw = RandomText(10), nick = nick };
            users.Add(user);
            Save();
            return user.id + Sep + user.pw + Sep + "register_nickname_ok";
        }

        // mission, plane, time used, total, flight, waypoint, landing, taxi, addition, id, password
        string RegisterScore(string[] f)
        {
            User u = Find(f[9], f[10]);
            if (u == null) return "register_score_fail";
            var key = (int.Parse(f[0]), int.Parse(f[1]));
            int total = int.Parse(f[3]);
            if (!u.best.TryGetValue(key, out int old) || total > old) { u.best[key] = total; Save(); }
            return "register_score_ok";
        }

        // tab (0 total, 1 mission), page (-1: the caller's), mission, plane (-1: all), id, password
        string GetRank(string[] f)
        {
            int tab = int.Parse(f[0]), page = int.Parse(f[1]), mission = int.Parse(f[2]), plane = int.Parse(f[3]);
            var rows = new List<(User u, int model, int score, int star)>();
            foreach (var u in users)
            {
                if (tab == 0)
                {
                    var perMission = u.best.GroupBy(b => b.Key.m).Select(g => (m: g.Key, score: g.Max(b => b.Value))).ToList();
                    if (perMission.Count > 0) rows.Add((u, -1, perMission.Sum(b => b.score), perMission.Sum(b => Star(b.m, b.score))));
                }
                else
                {
                    var b = u.best.Where(kv => kv.Key.m == mission && (plane < 0 || kv.Key.p == plane))
                        .OrderByDescending(kv => kv.Value).ThenBy(kv => kv.Key.p).ToList();
                    if (b.Count > 0) rows.Add((u, b[0].Key.p, b[0].Value, 0));
                }
            }
            rows = rows.OrderByDescending(r => r.score).ToList(); // stable: earlier registration first on ties
            if (page < 0)
            {
                User me = Find(f[4], f[5]);
                page = Math.Max(0, rows.FindIndex(r => r.u == me)) / PageSize;
            }
            var sb = new StringBuilder();
            int n = 0;
            for (int i = page * PageSize; i < rows.Count && i < (page + 1) * PageSize; i++, n++)
            {
                sb.Append(Sep).Append(i + 1);
                if (tab == 1 && plane < 0) sb.Append(Sep).Append(rows[i].model);
                sb.Append(Sep).Append(rows[i].u.nick).Append(Sep).Append(rows[i].score);
                if (tab == 0) sb.Append(Sep).Append(rows[i].star);
            }
            return n + sb.ToString() + Sep + "get_rank_ok";
        }

        // Each mission's star level: the last column of the shipped mission table (src/Resources/Data/mission.txt, copied beside the server).
        static readonly int[] StarLevels = File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Resources", "Data", "mission.txt")).Select(l => int.Parse(l.Split('\t')[22])).ToArray();

        // Stars of one mission's best score: the thresholds of Global.GetMissionStar, mirrored here (the server does not reference the game).
        static int Star(int mission, int score)
        {
            int three = StarLevels[mission] >= 1 && StarLevels[mission] <= 4 ? 10000 - 500 * StarLevels[mission] : 10000;
            return score >= three ? 3 : score >= three - 500 ? 2 : score > 0 ? 1 : 0;
        }

        // Unpaid: nothing restored. Paid: each receipt's productId (JSON field if present, else the receipt text itself).
        string Restore(IEnumerable<string> receipts)
        {
            var ids = ReceiptsPaid ? receipts.Select(r => Regex.Match(r, "\"productId\"\\s*:\\s*\"([^\"]+)\"") is var m && m.Success ? m.Groups[1].Value : r.Split('\n')[0]).ToList() : new List<string>();
            return string.Join(Sep, new[] { ids.Count.ToString() }.Concat(ids).Append("restore_purchases_ok"));
        }

        User Find(string id, string pw) => users.FirstOrDefault(u => u.id == id && u.pw == pw);

        static string RandomText(int n) => new string(Enumerable.Range(0, n).Select(_ => "abcdefghijklmnopqrstuvwxyz0123456789"[Random.Shared.Next(36)]).ToArray());

        void Save()
        {
            if (file == null) return;
            File.WriteAllLines(file, users.Select(u => "U\t" + u.id + "\t" + u.pw + "\t" + u.nick)
                .Concat(users.SelectMany(u => u.best.Select(b => "S\t" + u.id + "\t" + b.Key.m + "\t" + b.Key.p + "\t" + b.Value))));
        }

        // A blank (white) PNG, through BigGustave as the engine stand-in encodes; ADmanager keeps only images of at least 32x32.
        static byte[] MakePng(int w, int h) => PngBuilder.FromBgra32Pixels(Enumerable.Repeat((byte)255, w * h * 4).ToArray(), w, h, false).Save();
    }
}
