// A stand-in for the game's web server (the api/ *.php endpoints) and the time server (cgi-bin/json),
// written for this project. All state is kept in memory and is lost when the program stops.
// Usage: GameServer [PORT] [--min-version X] [--store-url URL] [--compensation USERID=AMOUNT]...
//                   [--compensation-all AMOUNT] [--interstitial SECONDS] [--time-offset SECONDS]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;

namespace GameServer
{
    public static class Program
    {
        static int port = 8808, interstitialInterval = 100, nextUser = 1;
        static long timeOffset;
        static string minVersion = "0", storeUrl = "https://example.com/store";
        static int? compensationAll;
        static readonly Dictionary<string, int> compensation = new Dictionary<string, int>();   // userid -> gems owed
        static readonly HashSet<string> compensationClaimed = new HashSet<string>();            // users who took theirs
        static readonly Dictionary<string, string> passwords = new Dictionary<string, string>(); // password -> userid
        static readonly Dictionary<string, int> gems = new Dictionary<string, int>();            // userid -> gems
        static readonly Random random = new Random();

        public static int Main(string[] args)
        {
            try { ParseArgs(args); }
            catch (Exception e) { Console.Error.WriteLine("GameServer: " + e.Message); return 2; }

            string prefix = "http://127.0.0.1:" + port + "/";
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            try { listener.Start(); }
            catch (Exception e) { Console.Error.WriteLine("GameServer: cannot listen on " + prefix + ": " + e.Message); return 1; }

            int stopping = 0;
            Action<PosixSignalContext> stop = ctx =>
            {
                ctx.Cancel = true;
                if (Interlocked.Exchange(ref stopping, 1) == 0) listener.Stop();
            };
            using PosixSignalRegistration sigint = PosixSignalRegistration.Create(PosixSignal.SIGINT, stop);
            using PosixSignalRegistration sigterm = PosixSignalRegistration.Create(PosixSignal.SIGTERM, stop);

            Console.WriteLine("GameServer listening on " + prefix);
            while (true)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) when (Volatile.Read(ref stopping) == 1) { break; }
                try { Handle(context); }
                catch (Exception e) { Console.WriteLine("GameServer: error: " + e.Message); }
            }
            listener.Close();
            Console.WriteLine("GameServer stopped");
            return 0;
        }

        static void ParseArgs(string[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                string a = args[i];
                Func<string> next = () => i + 1 < args.Length ? args[++i] : throw new ArgumentException(a + " needs a value");
                if (a == "--min-version") minVersion = next();
                else if (a == "--store-url") storeUrl = next();
                else if (a == "--compensation-all") compensationAll = int.Parse(next(), CultureInfo.InvariantCulture);
                else if (a == "--interstitial") interstitialInterval = int.Parse(next(), CultureInfo.InvariantCulture);
                else if (a == "--time-offset") timeOffset = long.Parse(next(), CultureInfo.InvariantCulture);
                else if (a == "--compensation")
                {
                    string v = next();
                    int eq = v.LastIndexOf('=');
                    if (eq <= 0) throw new ArgumentException("--compensation needs USERID=AMOUNT");
                    compensation[v.Substring(0, eq)] = int.Parse(v.Substring(eq + 1), CultureInfo.InvariantCulture);
                }
                else if (i == 0 && int.TryParse(a, out int p) && p > 0 && p < 65536) port = p;
                else throw new ArgumentException("unknown argument: " + a);
            }
        }

        static void Handle(HttpListenerContext context)
        {
            HttpListenerRequest req = context.Request;
            Dictionary<string, string> f = new Dictionary<string, string>();
            ParseForm(req.Url.Query.TrimStart('?'), f);
            string contentType = req.ContentType ?? "";
            if (req.HasEntityBody && !contentType.StartsWith("multipart/", StringComparison.OrdinalIgnoreCase))
                using (StreamReader reader = new StreamReader(req.InputStream, req.ContentEncoding ?? Encoding.UTF8))
                    ParseForm(reader.ReadToEnd(), f);

            string path = req.Url.AbsolutePath;
            int status = 200;
            string type = "text/plain; charset=utf-8";
            string reply = Route(path, f, ref status);
            if (path.EndsWith("cgi-bin/json", StringComparison.Ordinal)) type = "application/json";

            StringBuilder line = new StringBuilder(req.HttpMethod + " " + path);
            foreach (KeyValuePair<string, string> kv in f) line.Append(' ').Append(kv.Key).Append('=').Append(kv.Value);
            Console.WriteLine(line.Append(" -> ").Append(status).Append(' ').Append(reply).ToString());

            byte[] body = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = status;
            context.Response.ContentType = type;
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }

        static string Route(string path, Dictionary<string, string> f, ref int status)
        {
            string user = Get(f, "userid");
            if (path.EndsWith("cgi-bin/json", StringComparison.Ordinal))
            {
                double st = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() / 1000.0 + timeOffset;
                return string.Format(CultureInfo.InvariantCulture,
                    "{{\"id\":\"127.0.0.1\",\"it\":0.000,\"st\":{0:F3},\"leap\":37,\"next\":0,\"step\":1}}", st);
            }
            if (Is(path, "common/create_userid.php"))
            {
                string id = DateTime.UtcNow.ToString("yyMMdd-HHmm-", CultureInfo.InvariantCulture) + (nextUser++).ToString("D6");
                gems[id] = 0;
                return "value=" + id;
            }
            if (Is(path, "common/devicechangegenerate.php"))
            {
                if (user == "") return "error=missing_userid";
                string pw;
                do { pw = RandomPassword(); } while (passwords.ContainsKey(pw));
                passwords[pw] = user;
                return "value=" + pw;
            }
            if (Is(path, "common/gemset.php"))
            {
                if (user == "" || !int.TryParse(Get(f, "value"), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value))
                { status = 400; return "error=invalid_request"; }
                gems[user] = value;
                return "result=ok";
            }
            if (Is(path, "common/devicechangeexecute.php"))
                return passwords.TryGetValue(Get(f, "password"), out string owner) ? "value=" + owner : "error=invalid_password";
            if (Is(path, "common/getgembalance.php"))
                return "value=" + (gems.TryGetValue(user, out int g) ? g : 0).ToString(CultureInfo.InvariantCulture);
            if (Is(path, "common/devciechangedelete.php"))
            {
                string pw = Get(f, "password");
                if (passwords.TryGetValue(pw, out string owner) && (user == "" || user == owner)) passwords.Remove(pw);
                return "result=ok";
            }
            if (Is(path, "common/forceupdate.php"))
                return CompareVersions(Get(f, "current_version"), minVersion) < 0 ? "url=" + storeUrl : "";
            if (Is(path, "common/operationgemcheck.php"))
                return "value=" + Owed(user).ToString(CultureInfo.InvariantCulture);
            if (Is(path, "common/operationgemdelete.php"))
            {
                if (user != "") compensationClaimed.Add(user);
                return "result=ok";
            }
            if (Is(path, "infection/stageprogress.php") || Is(path, "infection/stageprogress_version.php"))
                return "result=ok";
            if (Is(path, "infection/interstitial_interval.php"))
                return interstitialInterval.ToString(CultureInfo.InvariantCulture);
            status = 404;
            return "error=not_found";
        }

        static bool Is(string path, string name)
        {
            return path.EndsWith("/" + name, StringComparison.Ordinal) || path == name;
        }

        static string Get(Dictionary<string, string> f, string key)
        {
            return f.TryGetValue(key, out string v) ? v : "";
        }

        static int Owed(string user)
        {
            // A user's own amount if given at start, else the amount for any user; 0 once deleted.
            if (user == "" || compensationClaimed.Contains(user)) return 0;
            return compensation.TryGetValue(user, out int c) ? c : compensationAll ?? 0;
        }

        static void ParseForm(string text, Dictionary<string, string> into)
        {
            foreach (string pair in text.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = pair.IndexOf('=');
                string key = WebUtility.UrlDecode(eq < 0 ? pair : pair.Substring(0, eq));
                into[key] = eq < 0 ? "" : WebUtility.UrlDecode(pair.Substring(eq + 1));
            }
        }

        static string RandomPassword()
        {
            const string chars = "ABCDEFGHJKLMNPQRSTUVWXYZ23456789";
            char[] pw = new char[8];
            for (int i = 0; i < pw.Length; i++) pw[i] = chars[random.Next(chars.Length)];
            return new string(pw);
        }

        // Compares dotted versions part by part: numerically where both parts are numbers, else ordinally.
        static int CompareVersions(string a, string b)
        {
            string[] x = (a ?? "").Split('.'), y = (b ?? "").Split('.');
            for (int i = 0; i < Math.Max(x.Length, y.Length); i++)
            {
                string p = i < x.Length && x[i] != "" ? x[i] : "0", q = i < y.Length && y[i] != "" ? y[i] : "0";
                int c = long.TryParse(p, out long m) && long.TryParse(q, out long n) ? m.CompareTo(n) : string.CompareOrdinal(p, q);
                if (c != 0) return c;
            }
            return 0;
        }
    }
}
