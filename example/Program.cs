// ホスト: Unity の代わりにゲームを動かす。シーンの組み立て役を登録し、BootScene (または --scene NAME) から始め、
// 1/30 秒のフレームを進め、標準入力のコマンドを 1 行ずつ実行する。UNITY_SERVER が無ければサーバーの代役
// (stubs/GameServer) をループバックの空きポートで起動し、終わる時に止める。
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using Client.Framework.Core;
using Client.Framework.DebugSystem;
using Client.Framework.Native;
using Client.Framework.UI.Dialog;
using Client.Game.Scene;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Program
    {
        private const float FrameTime = 1f / 30;
        private const int FramesAtStart = 30;
        private const int FramesAfterCommand = 10;
        private const string Usage =
            "commands: frames N | click OBJECT METHOD [ARG] | dialog N [TEXT] (1 yes/ok, 0 no/cancel) | back | touch X Y | release\n" +
            "          pause | resume | debug [LABEL [TEXT]] | screen | quit";

        private static Process server;

        public static int Main(string[] args)
        {
            string scene = "BootScene";
            if (args.Length == 2 && args[0] == "--scene")
            {
                scene = args[1];
            }
            else if (args.Length != 0)
            {
                Console.Error.WriteLine("usage: dotnet run --project example [-- --scene NAME]\n" + Usage);
                return 2;
            }
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS")))
            {
                Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.GetFullPath("playerprefs.json"));
            }
            Application.version = "1.0.0";
            SceneKit.RegisterAll();
            if (!Engine.SceneBuilders.ContainsKey(scene))
            {
                Console.Error.WriteLine("no scene " + scene + "; scenes: " + string.Join(", ", Engine.SceneBuilders.Keys.OrderBy(k => k)));
                return 2;
            }

            AppDomain.CurrentDomain.ProcessExit += (s, e) => StopServer();
            try
            {
                if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("UNITY_SERVER")) && !StartServer())
                {
                    return 1;
                }
                Application.LoadLevel(scene);
                Frames(FramesAtStart);
                Settle();
                string line;
                while (!Application.isQuitting && (line = Console.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line.Length == 0 || line.StartsWith("#"))
                    {
                        continue;
                    }
                    if (Console.IsInputRedirected)
                    {
                        Console.WriteLine("> " + line);
                    }
                    try
                    {
                        if (!Run(line))
                        {
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        // Unity と同じく、ボタンやデバッグ項目の例外は出して次のコマンドへ
                        Console.WriteLine("[host] error: " + e);
                    }
                }
            }
            finally
            {
                PlayerPrefs.Save();
                StopServer();
            }
            return 0;
        }

        // 1 行のコマンドを実行する。quit なら false
        private static bool Run(string line)
        {
            string[] words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : null;
            string[] parts = (rest ?? "").Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            float x, y;
            int n;
            switch (words[0])
            {
                case "frames":
                    Frames(int.TryParse(rest, out n) ? n : 1);
                    return true;
                case "click":
                    Click(rest == null ? new string[0] : rest.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries));
                    break;
                case "dialog":
                    if (parts.Length == 0 || !int.TryParse(parts[0], out n))
                    {
                        Console.WriteLine("[host] dialog N [TEXT]");
                        return true;
                    }
                    Dialog(n, parts.Length > 1 ? parts[1] : null);
                    break;
                case "back":
                    Input.PressKey(KeyCode.Escape);
                    break;
                case "touch":
                    if (parts.Length < 2 || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                        || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                    {
                        Console.WriteLine("[host] touch X Y");
                        return true;
                    }
                    Input.Press(x, y);
                    break;
                case "release":
                    Input.Release();
                    break;
                case "pause":
                case "resume":
                    Engine.Pause(words[0] == "pause");
                    break;
                case "debug":
                    DebugMenu(parts.Length > 0 ? parts[0] : null, parts.Length > 1 ? parts[1] : "");
                    break;
                case "screen":
                    PrintScreen();
                    return true;
                case "quit":
                    return false;
                default:
                    Console.WriteLine(Usage);
                    return true;
            }
            Frames(FramesAfterCommand);
            Settle();
            return true;
        }

        // シーンが起動処理 (サーバーとの通信) を終えるまで、実時間の速さでフレームを進める (ダイアログが出たら待たない)
        private static void Settle()
        {
            FieldInfo started = typeof(SceneBase).GetField("started", BindingFlags.Instance | BindingFlags.NonPublic);
            DateTime limit = DateTime.Now.AddSeconds(30);
            while (!Application.isQuitting && DateTime.Now < limit && NativeDialogManager.Current == null)
            {
                SceneBase scene = UnityEngine.Object.FindObjectOfType<SceneBase>();
                DialogManager dialog = UnityEngine.Object.FindObjectOfType<DialogManager>();
                if (scene == null || (bool)started.GetValue(scene) || (dialog != null && dialog.IsActive()))
                {
                    return;
                }
                Frames(1);
                Thread.Sleep(30);
            }
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count && !Application.isQuitting; i++)
            {
                try
                {
                    Engine.Step(FrameTime);
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] error: " + e);
                }
                // ループバックのサーバーへの通信が終わるだけの時間
                Thread.Sleep(1);
            }
        }

        // UI ボタンの OnClick: 動いているオブジェクトのコンポーネントの public メソッドを呼ぶ
        private static void Click(string[] args)
        {
            if (args.Length < 2)
            {
                Console.WriteLine("[host] click OBJECT METHOD [ARG]");
                return;
            }
            GameObject go = GameObject.Find(args[0]);
            if (go == null)
            {
                Console.WriteLine("[host] no active object " + args[0]);
                return;
            }
            int count = args.Length - 2;
            foreach (MonoBehaviour c in go.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == go))
            {
                MethodInfo method = c.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                    .FirstOrDefault(m => m.Name == args[1] && m.GetParameters().Length == count);
                if (method == null)
                {
                    continue;
                }
                try
                {
                    method.Invoke(c, method.GetParameters().Select(p => p.ParameterType.IsEnum
                        ? Enum.Parse(p.ParameterType, args[2], true)
                        : Convert.ChangeType(args[2], p.ParameterType, CultureInfo.InvariantCulture)).ToArray());
                }
                catch (Exception e)
                {
                    Console.WriteLine("[host] error: " + (e.InnerException ?? e));
                }
                return;
            }
            Console.WriteLine("[host] " + args[0] + " has no public " + args[1] + " with " + count + " argument(s)");
        }

        // 開いているダイアログのボタン N を押す。端末のダイアログが上にあればそちら
        private static void Dialog(int button, string text)
        {
            if (NativeDialogManager.Current != null)
            {
                NativeDialogManager.Answer(button);
                return;
            }
            DialogManager dialog = UnityEngine.Object.FindObjectOfType<DialogManager>();
            if (dialog == null || !dialog.IsActive())
            {
                Console.WriteLine("[host] no dialog open");
                return;
            }
            if (text != null)
            {
                dialog.SetInputText(text);
            }
            dialog.OnClickButton(button);
        }

        // デバッグメニュー: ラベルが無い (か知らない) なら開いて項目を並べ、あれば実行して閉じる
        private static void DebugMenu(string label, string text)
        {
            DebugMenuBase menu = UnityEngine.Object.FindObjectOfType<DebugMenuBase>();
            if (menu == null || menu.entries.Count == 0)
            {
                Console.WriteLine("[host] no debug menu here (debug builds only: UNITY_DEBUG_BUILD=1)");
            }
            else if (label == null || !menu.Run(label, text))
            {
                menu.Open();
                Console.WriteLine("[host] debug entries: " + string.Join(" | ", menu.entries.Select(e => e.label + (e.input ? " TEXT" : ""))));
            }
            else
            {
                menu.Close();
            }
        }

        // 動いているオブジェクトの木とその文字。同じ名前の兄弟で文字の無い物は "名前 xN" にまとめる
        private static void PrintScreen()
        {
            Console.WriteLine("[screen] " + Application.loadedLevelName);
            var roots = Engine.Objects.Where(o => o.transform.parent == null && o.activeInHierarchy).ToList();
            Console.WriteLine("  (singletons: " + string.Join(", ", roots.Where(IsSingleton).Select(o => o.name)) + ")");
            Print(roots.Where(o => !IsSingleton(o)).Select(o => o.transform), 1);
        }

        // シーンをまたいで残るマネージャー (GameSingleton) の入れ物
        private static bool IsSingleton(GameObject go)
        {
            return go.GetComponentsInChildren<MonoBehaviour>().Any(c =>
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(GameSingleton<>))
                    {
                        return c.gameObject == go;
                    }
                }
                return false;
            });
        }

        private static void Print(IEnumerable<Transform> transforms, int depth)
        {
            foreach (var group in transforms.Where(t => t.gameObject.activeSelf).GroupBy(t => t.name))
            {
                if (group.Count() > 1 && group.All(t => t.GetComponentInChildren<Text>() == null))
                {
                    Console.WriteLine(new string(' ', depth * 2) + group.Key + " x" + group.Count());
                    continue;
                }
                foreach (Transform t in group)
                {
                    var components = t.GetComponentsInChildren<Component>().Where(c => c.gameObject == t.gameObject && !(c is Transform));
                    Text label = t.GetComponent<Text>();
                    Console.WriteLine(new string(' ', depth * 2) + t.name
                        + (components.Any() ? " [" + string.Join(", ", components.Select(c => c.GetType().Name)) + "]" : "")
                        + (label != null ? " \"" + label.text.Replace("\n", "\\n") + "\"" : ""));
                    Print(t.Cast<Transform>(), depth + 1);
                }
            }
        }

        private static bool StartServer()
        {
            string dll = FindServerDll();
            if (dll == null)
            {
                Console.Error.WriteLine("GameServer.dll not found: build it (dotnet build example) or set UNITY_SERVER");
                return false;
            }
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            string self = Environment.ProcessPath;
            var psi = new ProcessStartInfo(Path.GetFileNameWithoutExtension(self) == "dotnet" ? self : "dotnet")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false,
            };
            psi.ArgumentList.Add(dll);
            psi.ArgumentList.Add(port.ToString());
            var ready = new ManualResetEventSlim();
            server = Process.Start(psi);
            server.OutputDataReceived += (s, e) =>
            {
                if (e.Data == null || e.Data.Contains("listening"))
                {
                    ready.Set();
                }
            };
            server.BeginOutputReadLine();
            if (!ready.Wait(TimeSpan.FromSeconds(60)) || server.HasExited)
            {
                Console.Error.WriteLine("GameServer did not start");
                return false;
            }
            Environment.SetEnvironmentVariable("UNITY_SERVER", "http://127.0.0.1:" + port);
            Console.WriteLine("[host] GameServer on http://127.0.0.1:" + port);
            return true;
        }

        private static void StopServer()
        {
            Process p = Interlocked.Exchange(ref server, null);
            if (p != null && !p.HasExited)
            {
                p.Kill(true);
                p.WaitForExit();
            }
        }

        // --artifacts-path なら <artifacts>/bin/GameServer/<config>/、無ければ stubs/GameServer/bin/<Config>/net10.0/
        private static string FindServerDll()
        {
            var dirs = new List<string>();
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            {
                dirs.Add(Path.Combine(d.FullName, "GameServer"));
                dirs.Add(Path.Combine(d.FullName, "stubs", "GameServer", "bin"));
            }
            return dirs.Where(Directory.Exists)
                .SelectMany(d => Directory.EnumerateFiles(d, "GameServer.dll", SearchOption.AllDirectories))
                .Where(f => File.Exists(Path.ChangeExtension(f, ".runtimeconfig.json")))
                .OrderByDescending(File.GetLastWriteTimeUtc)
                .FirstOrDefault();
        }
    }
}
