/*
 * Starts the GameServer process once per test class through GameServerFixture with fixed options:
 * a minimum version, a store URL, a compensation entry for one user id and a clock offset. Client
 * managers are then tested against it over HTTP. Each ServerTests instance points UNITY_SERVER at
 * the fixture URL and restores the previous value in Dispose. Individual tests repoint it at an
 * unused port, or at their own HttpListener, to model a down or misbehaving server. Network waits
 * go through Wait, and tests that change process-wide state restore it in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading.Tasks;
using Client.Framework.Ad;
using Client.Framework.Core;
using Client.Framework.Native;
using Client.Framework.Server;
using Client.Game;
using UnityEngine;
using Xunit;

namespace Tests
{
    // stubs/GameServer をループバックの空きポートで 1 度だけ起動し、終わったら止める
    public sealed class GameServerFixture : IDisposable
    {
        /// <summary>
        /// Passed to the server as "compensated-user=30". The compensation test presets this id so
        /// the server finds the entry.
        /// </summary>
        public const string CompensatedUser = "compensated-user";
        public const int Compensation = 30;
        /// <summary>
        /// Three days in seconds (259200). ServerTime expects the synced clock to run this far
        /// ahead of the local one.
        /// </summary>
        public const long TimeOffset = 3 * 24 * 3600;
        /// <summary>
        /// Assigned only after the server prints its listening line, so a constructed fixture
        /// always has a live URL.
        /// </summary>
        public readonly string Url;
        private readonly Process process;

        public GameServerFixture()
        {
            int port = FreePort();
            // Falls back to "dotnet" on PATH. Output is redirected to read the readiness line, and
            // UseShellExecute must be false for that redirect.
            var psi = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            // Prefers an already built dll. Otherwise it walks up to the folder holding
            // Program.sln and uses dotnet run, where "--" separates dotnet's own options from the
            // server's arguments.
            string dll = FindServerDll();
            if (dll != null)
            {
                psi.ArgumentList.Add(dll);
            }
            else
            {
                string root = Ancestors().FirstOrDefault(d => File.Exists(Path.Combine(d, "Program.sln")))
                    ?? throw new InvalidOperationException("GameServer.dll and Program.sln not found");
                foreach (string a in new[] { "run", "--project", Path.Combine(root, "stubs", "GameServer"), "--no-launch-profile", "--" }) psi.ArgumentList.Add(a);
            }
            // The port and the server options are appended the same way in both launch modes.
            foreach (string a in new[] { port.ToString(), "--min-version", "1.5", "--store-url", "https://example.com/store?id=game", "--compensation", CompensatedUser + "=" + Compensation, "--time-offset", TimeOffset.ToString() })
            {
                psi.ArgumentList.Add(a);
            }
            // TrySetResult is used because more than one output line may match.
            var ready = new TaskCompletionSource<bool>();
            process = Process.Start(psi);
            // The handler is attached before BeginOutputReadLine, so the first output line is not
            // missed.
            process.OutputDataReceived += (s, e) => { if (e.Data != null && e.Data.StartsWith("GameServer listening")) ready.TrySetResult(true); };
            process.BeginOutputReadLine();
            // The long limit allows dotnet run to build first. When the constructor throws there
            // is no fixture object left to dispose, so the process is killed here.
            if (!ready.Task.Wait(TimeSpan.FromSeconds(120)))
            {
                Dispose();
                throw new InvalidOperationException("GameServer did not start");
            }
            Url = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            // Killing the whole tree also ends the server child process that dotnet run starts.
            if (!process.HasExited) process.Kill(true);
            process.Dispose();
        }

        public static int FreePort()
        {
            // Binds port 0, reads the port the OS assigned, then releases it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static IEnumerable<string> Ancestors()
        {
            // Yields the test binary folder and then every parent up to the root.
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent) yield return d.FullName;
        }

        // --artifacts-path なら bin/GameServer/<config>/、無ければ stubs/GameServer/bin/<Config>/net10.0/ にできる
        static string FindServerDll()
        {
            // Searches each ancestor for a GameServer or stubs/GameServer/bin folder. Only dlls
            // with a runtimeconfig beside them can be launched as "dotnet <dll>". When several
            // builds exist, the newest write time wins.
            return Ancestors()
                .SelectMany(d => new[] { Path.Combine(d, "GameServer"), Path.Combine(d, "stubs", "GameServer", "bin") })
                .Where(Directory.Exists)
                .SelectMany(d => Directory.EnumerateFiles(d, "GameServer.dll", SearchOption.AllDirectories))
                .Where(f => File.Exists(Path.ChangeExtension(f, ".runtimeconfig.json")))
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault();
        }
    }

    public class ServerTests : IClassFixture<GameServerFixture>, IDisposable
    {
        private readonly string savedServer = Environment.GetEnvironmentVariable("UNITY_SERVER");

        public ServerTests(GameServerFixture server)
        {
            Environment.SetEnvironmentVariable("UNITY_SERVER", server.Url);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("UNITY_SERVER", savedServer);
        }

        // 通信の待ち。Restful の時間切れ (10 秒) はエンジンの時間なので細かく刻む
        static bool Wait(Func<bool> condition)
        {
            // Returns false if the condition is not met within the limit, and callers assert on
            // that.
            return Play.Until(condition, 30, 0.005f);
        }

        static string InitializeUser()
        {
            bool done = false;
            // The callback only sets done, so Wait polls it while engine steps let the request
            // finish.
            UserIdManager.Instance.Initialize(GameConfig.BundleId, () => done = true);
            Assert.True(Wait(() => done));
            return UserIdManager.Instance.userId;
        }

        [Fact]
        public void UserId_FromServerStoredOrEmptyWhenServerDown()
        {
            Play.Reset();
            string id = InitializeUser();
            // Expects three digit groups joined by hyphens, and the same id saved under "UserId".
            Assert.Matches(@"^\d{6}-\d{4}-\d{6}$", id);
            Assert.Equal(id, PlayerPrefs.GetString("UserId"));

            // 保存された id はサーバーに聞かずにその場で使う (宛先が無くても)
            Play.Reset();
            // Redirected to an unused port. done is checked right away without Wait, which shows
            // that a stored id completes synchronously.
            Environment.SetEnvironmentVariable("UNITY_SERVER", "http://127.0.0.1:" + GameServerFixture.FreePort());
            PlayerPrefs.SetString("UserId", "stored-id");
            bool done = false;
            UserIdManager.Instance.Initialize(GameConfig.BundleId, () => done = true);
            Assert.True(done);
            Assert.Equal("stored-id", UserIdManager.Instance.userId);

            // サーバーが落ちていれば id は空のまま、呼び返しは来る
            Play.Reset();
            // UNITY_SERVER still points at the unused port set above, so this initialization fails
            // and leaves the id empty.
            Assert.Equal("", InitializeUser());
            Assert.Equal("", PlayerPrefs.GetString("UserId"));
        }

        [Fact]
        public void DeviceChange_PasswordMovesUserAndGems()
        {
            Play.Reset();
            string oldId = InitializeUser();
            GemManager.Instance.Initialize(GameConfig.BundleId);
            GemManager.Instance.Add(5);
            // Add(n) credits free gems and Add(n, false) credits paid gems, so 5 free and 7 paid
            // should move as a total of 12.
            GemManager.Instance.Add(7, false);
            DeviceChangeManager.Instance.Initialize(GameConfig.BundleId);
            string password = null;
            DeviceChangeManager.Instance.CreatePassword(p => password = p);
            Assert.True(Wait(() => password != null));
            Assert.NotEqual("", password);

            // 新しい端末 (空の PlayerPrefs)
            Play.Reset();
            DeviceChangeManager.Instance.Initialize(GameConfig.BundleId);
            var results = new List<string>();
            DeviceChangeManager.Instance.ChangeExecute("WRONG000", (ok, message) => results.Add(ok + " " + message));
            Assert.True(Wait(() => results.Count == 1));
            // A wrong password fails with a message and changes nothing.
            Assert.Equal("False パスワードが違います", results[0]);

            DeviceChangeManager.Instance.ChangeExecute(password, (ok, message) => results.Add(ok + " " + message));
            Assert.True(Wait(() => results.Count == 2));
            Assert.StartsWith("True", results[1]);
            // The old user id and all 12 gems arrive on the empty device, both in memory and in
            // preferences.
            Assert.Equal(oldId, PlayerPrefs.GetString("UserId"));
            Assert.Equal(12, GemManager.Instance.Gems);
            Assert.Equal(12, PlayerPrefs.GetInt("Gems"));
        }

        // 残高の応答が空、または削除が失敗すれば、失敗で呼び返して何も変えない
        [Fact]
        public void DeviceChange_FailsWhenBalanceOrDeleteFails()
        {
            // Read by the listener thread on every request, so each loop pass below can change the
            // balance reply.
            string balance = "";
            using var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + GameServerFixture.FreePort() + "/");
            listener.Start();
            // Replies to execute.php with a moved user id, to balance.php with the current balance
            // value, and to anything else with an empty body. Only delete.php gets status 500.
            Task.Run(() =>
            {
                while (true)
                {
                    HttpListenerContext c = listener.GetContext();
                    string path = c.Request.Url.AbsolutePath;
                    byte[] body = System.Text.Encoding.UTF8.GetBytes(path.EndsWith("execute.php") ? "value=moved-user" : path.EndsWith("balance.php") ? balance : "");
                    c.Response.StatusCode = path.EndsWith("delete.php") ? 500 : 200;
                    c.Response.OutputStream.Write(body, 0, body.Length);
                    c.Response.Close();
                }
            });
            // The trailing slash is trimmed to match the server URL form used elsewhere.
            Environment.SetEnvironmentVariable("UNITY_SERVER", listener.Prefixes.First().TrimEnd('/'));
            Play.Reset();
            DeviceChangeManager.Instance.Initialize(GameConfig.BundleId);
            var results = new List<bool>();
            // With an empty balance the change fails at the balance step. With "value=4" it gets
            // further and fails on the 500 from delete, so the count goes to 1 and then 2.
            foreach (string b in new[] { "", "value=4" })
            {
                balance = b;
                DeviceChangeManager.Instance.ChangeExecute("PASSWORD", (ok, message) => results.Add(ok));
                Assert.True(Wait(() => results.Count == (b == "" ? 1 : 2)));
            }
            Assert.DoesNotContain(true, results);
            // Both failures leave no user id and 0 gems.
            Assert.Equal(("", 0), (PlayerPrefs.GetString("UserId"), GemManager.Instance.Gems));
        }

        [Fact]
        public void ForceUpdate_BelowMinimumShowsDialogAndStore()
        {
            Play.Reset();
            List<string> log = Play.CaptureLog();
            // Application.version is process-wide, so it is restored in finally.
            string savedVersion = Application.version;
            try
            {
                ForceUpdateManager.Instance.Initialize(GameConfig.BundleId);
                bool completed = false;
                // 1.4.9 is below the server minimum of 1.5.
                Application.version = "1.4.9";
                ForceUpdateManager.Instance.UpdateCheck(() => completed = true);
                Assert.True(Wait(() => NativeDialogManager.Current != null));
                // Answering button 1 opens the store URL and never runs the completion callback.
                NativeDialogManager.Answer(1);
                Assert.Contains("[OpenURL] https://example.com/store?id=game", log);
                Assert.False(completed);

                // A version equal to the minimum passes the check, completes, and shows no dialog.
                Application.version = "1.5";
                ForceUpdateManager.Instance.UpdateCheck(() => completed = true);
                Assert.True(Wait(() => completed));
                Assert.Null(NativeDialogManager.Current);
            }
            finally
            {
                Application.version = savedVersion;
            }
        }

        [Fact]
        public void Gems_FreeSpentFirstThenPaid_KeptInPrefs()
        {
            Play.Reset();
            GemManager gems = GemManager.Instance;
            gems.Initialize(GameConfig.BundleId);
            gems.Add(10);
            gems.Add(5, false);
            Assert.Equal(15, gems.Gems);
            // -4 is taken from free gems first, leaving 6 free and 5 paid. Then -8 takes the last
            // 6 free gems and 2 paid, leaving 0 and 3.
            gems.Add(-4);
            Assert.Equal((6, 5), (PlayerPrefs.GetInt("FreeGems"), PlayerPrefs.GetInt("Gems")));
            gems.Add(-8);
            Assert.Equal((0, 3), (PlayerPrefs.GetInt("FreeGems"), PlayerPrefs.GetInt("Gems")));
            // Set replaces one pool: paid becomes 20 and free becomes 2, for a total of 22.
            gems.Set(20, false);
            gems.Set(2, true);
            Assert.Equal((2, 20), (PlayerPrefs.GetInt("FreeGems"), PlayerPrefs.GetInt("Gems")));

            // 次の起動でも残っている
            Engine.Reset();
            GemManager.Instance.Initialize(GameConfig.BundleId);
            Assert.Equal(22, GemManager.Instance.Gems);
        }

        [Fact]
        public void Gems_CompensationAddedOnceThenNone()
        {
            Play.Reset();
            // The preset id lets InitializeUser finish without asking the server, under the id
            // that has a compensation entry.
            PlayerPrefs.SetString("UserId", GameServerFixture.CompensatedUser);
            InitializeUser();
            GemManager.Instance.Initialize(GameConfig.BundleId);
            int got = -1;
            GemManager.Instance.CompensationCheck(v => got = v);
            Assert.True(Wait(() => got >= 0));
            Assert.Equal(GameServerFixture.Compensation, got);
            Assert.Equal(GameServerFixture.Compensation, GemManager.Instance.Gems);

            // サーバー側は消えたので次は 0
            got = -1;
            GemManager.Instance.CompensationCheck(v => got = v);
            Assert.True(Wait(() => got >= 0));
            Assert.Equal(0, got);
            // The compensation was credited as free gems and stays after the second check returns
            // 0.
            Assert.Equal(GameServerFixture.Compensation, PlayerPrefs.GetInt("FreeGems"));
        }

        [Fact]
        public void StageProgress_CountsInReleaseOnly()
        {
            Play.Reset();
            List<string> log = Play.CaptureLog();
            StageProgressManager.Instance.AddResult(3, true, 42);
            StageProgressManager.Instance.AddResult(3, true, 30);
            // Stage 3 records two successes and one failure. Only the first success logs a
            // FirstSuccess event, carrying that call's value 42.
            StageProgressManager.Instance.AddResult(3, false, 50);
            Assert.Equal(2, PlayerPrefs.GetInt("StageProgressSuccess3"));
            Assert.Equal(1, PlayerPrefs.GetInt("StageProgressFailed3"));
            Assert.Single(log, l => l.Contains("FirstSuccess"));
            Assert.Contains("[GA] Event Progress FirstSuccess stage003 42", log);

            string saved = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");
            try
            {
                // In a debug build nothing is counted for stage 4 and no [GA] line is logged.
                Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
                Play.Reset();
                log.Clear();
                StageProgressManager.Instance.AddResult(4, true, 10);
                StageProgressManager.Instance.AddResult(4, false, 10);
                Assert.Equal(0, PlayerPrefs.GetInt("StageProgressSuccess4") + PlayerPrefs.GetInt("StageProgressFailed4"));
                Assert.DoesNotContain(log, l => l.StartsWith("[GA]"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", saved);
            }
        }

        [Fact]
        public void AdMob_FirstInterstitialWaitsForServerInterval()
        {
            Play.Reset();
            AdMob.Instance.Initialize();
            // Reads the private interstitialTimer by reflection and waits for it to exceed 90. The
            // interstitial asked for right after closes at once without being shown.
            Assert.True(Wait(() => (float)typeof(AdMob).GetField("interstitialTimer", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(AdMob.Instance) > 90));
            bool closed = false;
            AdMob.Instance.ShowInterstitial(() => closed = true);
            Assert.True(closed && !AdMob.Instance.IsInterstitialShow());
        }

        [Fact]
        public void ServerTime_FollowsServerAndDebugTime()
        {
            Play.Reset();
            List<string> log = Play.CaptureLog();
            try
            {
                bool done = false;
                DateTimeEx.Instance.Initialize(() => done = true);
                Assert.True(Wait(() => done));
                // Server time is local time plus the configured offset, checked within ±5 seconds.
                DateTime server = DateTime.Now.AddSeconds(GameServerFixture.TimeOffset);
                Assert.InRange((DateTimeEx.Now - server).TotalSeconds, -5, 5);
                Assert.Equal(DateTimeEx.Now.ToString("yyyy/MM/dd"), DateTimeEx.Today);
                Assert.True(DateTimeEx.Instance.IsOpen(server.AddHours(-1).ToString("s"), server.AddHours(1).ToString("s")));
                // A window around local time is closed because the synced clock is three days
                // ahead, which shows IsOpen uses server time.
                Assert.False(DateTimeEx.Instance.IsOpen(DateTime.Now.AddHours(-1).ToString("s"), DateTime.Now.AddHours(1).ToString("s")));

                // 止めている間に時が過ぎ、再開で時刻サーバーに届かなくても、ずれは前のまま
                Environment.SetEnvironmentVariable("UNITY_SERVER", "http://127.0.0.1:" + GameServerFixture.FreePort());
                System.Threading.Thread.Sleep(2500);
                Engine.Pause(true);
                Engine.Pause(false);
                Assert.True(Wait(() => log.Count(l => l.Contains("ずれています")) == 2));
                // Takes the first integer from each drift log line. A difference of at most 1
                // between the two means the earlier offset was kept.
                long[] diffs = log.Where(l => l.Contains("ずれています")).Select(l => long.Parse(System.Text.RegularExpressions.Regex.Match(l, "-?[0-9]+").Value)).ToArray();
                Assert.InRange(diffs[1] - diffs[0], -1, 1);

                // A debug time overrides Now and Today, here on a leap day.
                DateTimeEx.SetDebugDateTime(new DateTime(2020, 2, 29, 12, 0, 0));
                Assert.Equal(new DateTime(2020, 2, 29, 12, 0, 0), DateTimeEx.Now);
                Assert.Equal(new DateTime(2020, 2, 29).ToString("yyyy/MM/dd"), DateTimeEx.Today);
                Assert.True(DateTimeEx.Instance.IsOpen("2020-02-29T00:00:00", "2020-03-01T00:00:00"));
            }
            finally
            {
                // ずれを他のテストに残さない
                DateTimeEx.debugUnixTime = 0;
                foreach (string name in new[] { "serverUnixTime", "diffUnixTime" })
                {
                    // These private statics are long, so 0L is needed for SetValue. Clearing them
                    // with debugUnixTime stops the offset from leaking into other tests.
                    typeof(DateTimeEx).GetField(name, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, 0L);
                }
            }
        }
    }
}
