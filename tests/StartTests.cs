/*
 * xUnit tests that launch scenes by name, step the engine with Play until a scene's private
 * started flag or the loaded level name shows up, then check PlayerPrefs, scene objects and dialog
 * text. Each test begins with Play.Reset. Launch also clears singletons and SceneBase's static
 * flag so a scene boots as on a fresh run. The constructor points UNITY_SERVER at a loopback port
 * with no listener. Dispose restores the environment, the quitting flag and PlayerPrefs so one
 * test's settings do not reach the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Client.Framework.DebugSystem;
using Client.Framework.Scene;
using Client.Framework.Sounds;
using Client.Framework.UI.Dialog;
using Client.Game.Scene;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // 起動、タイトル、オープニング: ホストのシーン組み立て役でシーンを読み、エンジンを進める。
    // サーバーは誰も待たないループバックのポート (通信はすぐ失敗し、ゲームは失敗時の道を通る)
    public class StartTests : IDisposable
    {
        /// <summary>
        /// Covers instance and static, public and non-public members, so reflection can reach
        /// private fields and static state.
        /// </summary>
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly string[] Vars = { "UNITY_SERVER", "UNITY_DEBUG_BUILD", "UNITY_LANGUAGE", "UNITY_PLAYERPREFS" };
        /// <summary>
        /// xUnit builds a new instance per test, so this captures the variables as they were before
        /// the test; an unset variable is saved as null, and setting null in Dispose removes it
        /// again.
        /// </summary>
        readonly Dictionary<string, string> savedVars = Vars.ToDictionary(v => v, Environment.GetEnvironmentVariable);

        public StartTests()
        {
            // Port 0 lets the OS pick a free port; after Stop nothing listens there, so the game's
            // requests to that address fail quickly.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("UNITY_SERVER", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();
            SceneKit.RegisterAll();
        }

        public void Dispose()
        {
            foreach (var pair in savedVars) Environment.SetEnvironmentVariable(pair.Key, pair.Value);
            // Clears the backing field of Application.isQuitting, because a test that answers yes
            // to the quit dialog would otherwise leave it true for later tests.
            typeof(Application).GetField("<isQuitting>k__BackingField", Any).SetValue(null, false);
            PlayerPrefs.Reload();
        }

        /// <summary>
        /// Reads a field by name from an object, or a static field when given a Type. It walks base
        /// types with DeclaredOnly so a private field declared on a parent class is still found,
        /// and throws ArgumentException with the field name if no class in the chain declares it.
        /// </summary>
        static object Get(object target, string field)
        {
            for (Type t = target as Type ?? target.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo f = t.GetField(field, Any | BindingFlags.DeclaredOnly);
                if (f != null) return f.GetValue(target is Type ? null : target);
            }
            throw new ArgumentException(field);
        }

        /// <summary>
        /// Returns null while no object of type T exists, which Started and the Until conditions
        /// rely on.
        /// </summary>
        static T Find<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        // アプリを起動する (前の起動のオブジェクトを捨て、SceneBase の一度だけの初期化もやり直す)。scene から T が始まるまで進める
        static T Launch<T>(string scene) where T : SceneBase
        {
            Engine.Reset();
            Play.ResetSingletons();
            typeof(SceneBase).GetField("initalized", Any).SetValue(null, false);
            Application.LoadLevel(scene);
            // Fails the test if T has not set its started flag within Until's default ten seconds
            // of real time.
            Assert.True(Play.Until(Started<T>));
            return Find<T>();
        }

        /// <summary>
        /// True only when a T exists and its private started field is true.
        /// </summary>
        static bool Started<T>() where T : SceneBase { return Find<T>() != null && (bool)Get(Find<T>(), "started"); }

        static bool Loaded(string scene) { return Play.Until(() => Application.loadedLevelName == scene); }

        /// <summary>
        /// Asserts a dialog is open, optionally types into its input field, then presses button
        /// index button. It returns the dialog so the caller can check whether it closed or now
        /// shows another message.
        /// </summary>
        static DialogManager Answer(int button, string text = null)
        {
            DialogManager dialog = Find<DialogManager>();
            Assert.True(dialog.IsActive());
            if (text != null) dialog.SetInputText(text);
            dialog.OnClickButton(button);
            return dialog;
        }

        /// <summary>
        /// Takes the second Text component under the dialog as its message; returns null when no
        /// dialog is open.
        /// </summary>
        static string Message(DialogManager dialog) { return dialog.IsActive() ? dialog.GetComponentsInChildren<Text>()[1].text : null; }

        [Fact]
        public void Boot_FirstStartSetsDefaults_SecondStartKeepsThem()
        {
            Play.Reset();
            string prefs = Path.GetTempFileName();
            // GetTempFileName creates the file; deleting it leaves a unique path with no file, so
            // boot sees a first start.
            File.Delete(prefs);
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
            PlayerPrefs.Reload();
            var log = Play.CaptureLog();
            try
            {
                Launch<TitleScene>("BootScene");
                // Boot must pass through BootScene and land in TitleScene, with exactly one
                // completion line.
                Assert.Equal(new[] { "[scene] BootScene", "[scene] TitleScene" }, log.Where(l => l.StartsWith("[scene]")));
                Assert.Single(log, "Boot [Completed]");
                // First-start defaults written by boot.
                foreach (string key in new[] { "SoundBGMVolume", "SoundSEVolume", "SoundVoiceVolume" }) Assert.Equal(50, PlayerPrefs.GetInt(key));
                Assert.Equal(3, PlayerPrefs.GetInt("FastItemCount"));
                Assert.Equal(0, PlayerPrefs.GetInt("BloodEffectOff"));
                Assert.Equal(1, PlayerPrefs.GetInt("Vibration"));
                Assert.Equal(1, PlayerPrefs.GetInt("InputArrowType"));
                Assert.Equal(3, PlayerPrefs.GetInt("NewStageProgress"));
                Assert.Equal("1.0.0", PlayerPrefs.GetString("FirstInstallVersion"));

                // 2 回目の起動: ファイルから読み直し、初回の値は上書きしない
                PlayerPrefs.SetInt("FastItemCount", 7);
                PlayerPrefs.SetInt("SoundBGMVolume", 20);
                // Save then Reload makes the next launch read the values back from the file, as a
                // restarted app would.
                PlayerPrefs.Save();
                PlayerPrefs.Reload();
                // A newer version must not overwrite FirstInstallVersion, which stays at the first
                // install's 1.0.0.
                Application.version = "1.1.0";
                Launch<TitleScene>("BootScene");
                Assert.Equal(7, PlayerPrefs.GetInt("FastItemCount"));
                Assert.Equal(20, PlayerPrefs.GetInt("SoundBGMVolume"));
                Assert.Equal("1.0.0", PlayerPrefs.GetString("FirstInstallVersion"));
                Assert.Equal(4, PlayerPrefs.GetInt("StartUp"));

                // 韓国語の端末の初回起動は流血表現を切る
                PlayerPrefs.DeleteAll();
                // After DeleteAll the next boot counts as a first start again, now with a Korean
                // device language.
                Environment.SetEnvironmentVariable("UNITY_LANGUAGE", "Korean");
                Launch<TitleScene>("BootScene");
                Assert.Equal(1, PlayerPrefs.GetInt("BloodEffectOff"));
            }
            finally
            {
                // Application.version is static, so it is put back even when an assertion above
                // fails.
                Application.version = "1.0.0";
                File.Delete(prefs);
            }
        }

        [Fact]
        public void Title_StartSinksBlocksAndDropsDolls_ThenOpeningOrStageSelect()
        {
            Play.Reset();
            TitleScene title = Launch<TitleScene>("TitleScene");
            var boxes = GameObject.Find("BlockRoot").transform.Cast<Transform>().ToList();
            var dolls = GameObject.Find("DollRoot").transform.Cast<Transform>().ToList();
            // The title scene is expected to build 24 blocks and 11 dolls.
            Assert.Equal(24, boxes.Count);
            Assert.Equal(11, dolls.Count);
            title.OnPlayButtonClick();
            // At 1/30 s per frame, 45 frames is 1.5 s. Partial counts (1..23 sinking, 1..10
            // fallen) show the motion is staggered, and the higher counts 15 frames later show it
            // is still going on.
            Play.Frames(45);
            int sunk = boxes.Count(b => b.localPosition.y < 0.1f), fallen = dolls.Count(d => d.localPosition.y < 0.5f);
            Assert.InRange(sunk, 1, 23);
            Assert.InRange(fallen, 1, 10);
            Play.Frames(15);
            Assert.True(boxes.Count(b => b.localPosition.y < 0.1f) > sunk);
            Assert.True(dolls.Count(d => d.localPosition.y < 0.5f) > fallen);

            Text opening = null;
            // Polls each frame until OpeningText exists, since it appears some time after the
            // start animation.
            Assert.True(Play.Until(() => (opening = GameObject.Find("OpeningText")?.GetComponent<Text>()) != null));
            Assert.StartsWith("One night", opening.text);
            Assert.Null(GameObject.Find("StartButton"));
            Assert.True(Loaded("OpeningScene"));

            // 進んだステージがあれば、文を出さずにステージ選択へ
            PlayerPrefs.SetInt("CurrentStage", 3);
            Launch<TitleScene>("TitleScene").OnPlayButtonClick();
            bool shown = false;
            // shown is latched with |=, so OpeningText appearing on any frame before
            // StageSelectScene loads still fails the test.
            Assert.True(Play.Until(() => (shown |= GameObject.Find("OpeningText") != null) || Application.loadedLevelName == "StageSelectScene"));
            Assert.False(shown);
            // タイトルの BGM のフェードはステージ選択の BGM を止めない
            Play.Frames(60);
            Assert.True(SoundManager.Instance.GetComponent<AudioSource>().isPlaying);
        }

        [Fact]
        public void Menu3_TogglesBloodFlagAndText()
        {
            Play.Reset();
            TitleScene title = Launch<TitleScene>("TitleScene");
            // Menu index 0 opens the menu; index 3 then flips BloodEffectOff between 1 and 0 and
            // rewrites the label to match.
            title.OnClickMenu(0);
            Text blood = GameObject.Find("MenuBlood").GetComponent<Text>();
            Assert.Equal("Blood effect : ON", blood.text);
            title.OnClickMenu(3);
            Assert.Equal(1, PlayerPrefs.GetInt("BloodEffectOff"));
            Assert.Equal("Blood effect : OFF", blood.text);
            title.OnClickMenu(3);
            Assert.Equal(0, PlayerPrefs.GetInt("BloodEffectOff"));
            Assert.Equal("Blood effect : ON", blood.text);
        }

        [Fact]
        public void Menu4_GiftCode2018_AddsItemsOnce_OthersFailOrCancel()
        {
            Play.Reset();
            TitleScene title = Launch<TitleScene>("TitleScene");
            title.OnClickMenu(0);
            title.OnClickMenu(4);
            Assert.Equal(DialogManager.DialogType.Input, Find<DialogManager>().type);
            // Button 0 cancels: the dialog closes and FastItemCount stays at the default 3 even
            // with the right code typed.
            Assert.False(Answer(0, "2018").IsActive());
            Assert.Equal(3, PlayerPrefs.GetInt("FastItemCount"));

            title.OnClickMenu(4);
            // Button 1 submits; a wrong code swaps the input for an error message, and a second
            // press closes it.
            Assert.Equal("This code is not valid.", Message(Answer(1, "1234")));
            Answer(1);
            Assert.Equal(3, PlayerPrefs.GetInt("FastItemCount"));

            title.OnClickMenu(4);
            // The accepted code shows a message in an Ok dialog. Opening menu 4 again while it is
            // open leaves that message in place, and closing it leaves 3 + 5 = 8 items.
            Assert.Equal("You got 5 fast items!", Message(Answer(1, "2018")));
            Assert.Equal(DialogManager.DialogType.Ok, Find<DialogManager>().type);
            title.OnClickMenu(4);
            Assert.Equal("You got 5 fast items!", Message(Find<DialogManager>()));
            Answer(1);
            Assert.Equal(8, PlayerPrefs.GetInt("FastItemCount"));
            // The gift entry is gone after use, and stays gone after a relaunch, while the rest of
            // the menu still appears.
            Assert.Null(GameObject.Find("MenuPresent"));

            Launch<TitleScene>("TitleScene").OnClickMenu(0);
            Assert.Null(GameObject.Find("MenuPresent"));
            Assert.NotNull(GameObject.Find("MenuBlood"));
        }

        [Fact]
        public void BackKey_QuitDialogPausesTitle_NoResumesAfterOneSecond_YesQuits()
        {
            Play.Reset();
            TitleScene title = Launch<TitleScene>("TitleScene");
            Transform box = GameObject.Find("BlockRoot").transform.GetChild(0);
            // Escape opens the quit dialog on the next frame; the first block not moving over the
            // next 10 frames shows the title is paused.
            Input.PressKey(KeyCode.Escape);
            Play.Frames(1);
            Assert.Equal("アプリを終了しますか？", Message(Find<DialogManager>()));
            Vector3 at = box.localPosition;
            Play.Frames(10);
            Assert.Equal(at, box.localPosition);

            Answer(0);
            // Answering no and pressing play: after 20 frames (about 0.67 s) step is still 0, and
            // after 35 frames (about 1.17 s) it is 1, so the title resumes only after a one-second
            // wait.
            title.OnPlayButtonClick();
            Play.Frames(20);
            Assert.Equal(0, (int)Get(title, "step"));
            Assert.NotEqual(at, box.localPosition);
            Play.Frames(15);
            Assert.Equal(1, (int)Get(title, "step"));

            // 開いている間のバックキーは何もしない。はいで終わる
            Input.PressKey(KeyCode.Escape);
            Play.Frames(1);
            Input.PressKey(KeyCode.Escape);
            Play.Frames(1);
            Assert.False(Application.isQuitting);
            Answer(1);
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void DebugBuild_MenuOpensClosesResets_DebugEntriesRun()
        {
            Play.Reset();
            // With the debug flag the menu holds debug entries and hides the start button; index 7
            // closes it again.
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
            TitleScene title = Launch<TitleScene>("TitleScene");
            Play.Frames(15);
            title.OnClickMenu(0);
            Assert.NotNull(GameObject.Find("MenuDebugReset"));
            Assert.Null(GameObject.Find("StartButton"));
            title.OnClickMenu(7);
            Assert.Null(GameObject.Find("Menu"));
            Assert.NotNull(GameObject.Find("StartButton"));

            PlayerPrefs.SetInt("CurrentStage", 5);
            PlayerPrefs.SetInt("MaterForceUpdated", 1);
            // Index 100 resets progress and relaunches the title as a new instance, so the wait
            // checks for a different TitleScene than the one held. It expects CurrentStage 1 and
            // MaterForceUpdated 0.
            title.OnClickMenu(100);
            Assert.True(Play.Until(() => Started<TitleScene>() && Find<TitleScene>() != title));
            Assert.Equal(1, PlayerPrefs.GetInt("CurrentStage"));
            Assert.Equal(0, PlayerPrefs.GetInt("MaterForceUpdated"));
            Find<TitleScene>().OnClickMenu(1);
            Assert.True(Loaded("StageSelectScene"));

            DebugMenuBase menu = Launch<TitleScene>("TitleScene").GetComponent<DebugMenuBase>();
            Play.Frames(15);
            // The debug menu lists three entries in this order. Run returns true for a known label
            // and false for an unknown one.
            Assert.Equal(new[] { "進捗Reset", "StageSelect", "データリセット" }, menu.entries.Select(e => e.label));
            PlayerPrefs.SetInt("CurrentStage", 5);
            Assert.True(menu.Run("進捗Reset"));
            Assert.Equal(0, PlayerPrefs.GetInt("CurrentStage"));
            // Progress reset goes back through BootScene before the title starts again.
            Assert.True(Loaded("BootScene"));
            Assert.True(Play.Until(Started<TitleScene>));
            Find<TitleScene>().GetComponent<DebugMenuBase>().Run("StageSelect");
            Assert.True(Loaded("StageSelectScene"));
            menu = Launch<TitleScene>("TitleScene").GetComponent<DebugMenuBase>();
            menu.Run("データリセット");
            Assert.False(PlayerPrefs.HasKey("FastItemCount"));
            Assert.False(menu.Run("none"));
        }

        [Fact]
        public void Host_HandlerErrorIsPrintedAndNextCommandRuns()
        {
            Play.Reset();
            // Main launches the scene itself rather than through Launch, so SceneBase's one-time
            // init is cleared here by hand.
            typeof(SceneBase).GetField("initalized", Any).SetValue(null, false);
            string prefs = Path.GetTempFileName();
            Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", prefs);
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
            TextReader stdin = Console.In;
            TextWriter stdout = Console.Out;
            var output = new StringWriter();
            // Two host commands: the first has a non-numeric argument and must only print the
            // handler's FormatException; the second must still run and set CurrentPoint to 250.
            Console.SetIn(new StringReader("debug ポイント abc\ndebug ポイント 250\n"));
            Console.SetOut(output);
            try
            {
                Assert.Equal(0, Host.Program.Main(new[] { "--scene", "StageSelectScene" }));
            }
            finally
            {
                // Console streams are process-wide, so they are restored even when Main throws.
                Console.SetIn(stdin);
                Console.SetOut(stdout);
                File.Delete(prefs);
            }
            Assert.Contains("[host] error: System.FormatException", output.ToString());
            Assert.Equal(250, PlayerPrefs.GetInt("CurrentPoint"));
        }

        [Fact]
        public void Opening_HumansWalkCameraPullsBack_ThenZombieScene()
        {
            Play.Reset();
            Launch<OpeningScene>("OpeningScene");
            Transform root = GameObject.Find("HumanRoot").transform, camera = Find<Camera>().transform;
            // Waits until all 35 humans have been spawned under HumanRoot.
            Assert.True(Play.Until(() => root.childCount == 35));
            Transform human = root.GetChild(0);
            float z = human.localPosition.z, cameraZ = camera.localPosition.z;
            Play.Frames(10);
            // Over 10 frames the first human moves toward +z while the camera moves toward -z.
            Assert.True(human.localPosition.z > z);
            Assert.True(camera.localPosition.z < cameraZ);
            Assert.Equal("Motion0", human.GetComponent<Animator>().currentState);
            Assert.True(Loaded("ZombieScene"));
            // Unity's == treats a destroyed object as null, so the camera from the opening is gone
            // once ZombieScene is loaded.
            Assert.True(camera == null);
        }

        [Fact]
        public void SceneManager_LoadFadesOutFirst_DialogClosingFrameCountsAsOpen()
        {
            Play.Reset();
            Launch<TitleScene>("TitleScene");
            Play.Frames(15);
            // Asks for a 0.5 s color fade. After 10 frames (about 0.33 s) the fade is still
            // running and TitleScene is still loaded, so the load waits for the fade-out.
            SceneManager.Instance.Load("OpeningScene", 0.5f, "ColorFadeTransition");
            Play.Frames(10);
            Assert.True(SceneManager.Instance.IsFading());
            Assert.Equal("TitleScene", Application.loadedLevelName);
            Assert.True(Loaded("OpeningScene"));
            Assert.Equal(1f, SceneManager.Instance.alpha);

            var dialog = DialogManager.Instance;
            int result = -1;
            dialog.ShowYesNoDialog("", "?", r => result = r);
            // Pressing a button calls the callback with its index and closes the dialog.
            // IsActive(true) still reports open until one more frame has run.
            dialog.OnClickButton(0);
            Assert.Equal(0, result);
            Assert.False(dialog.IsActive());
            Assert.True(dialog.IsActive(true));
            Play.Frames(1);
            Assert.False(dialog.IsActive(true));
            dialog.ShowOkDialog("", "ok", () => result = 5);
            dialog.OnClickButton(0);
            Assert.Equal(5, result);
        }
    }
}
