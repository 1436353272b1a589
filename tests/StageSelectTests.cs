/*
 * Opens StageSelectScene through the host builders after Play.Reset. The ZombieScene builder is
 * replaced with an empty one, so starting a stage only needs the level to load. Buttons are
 * pressed by calling public handlers directly, dialogs are answered through
 * DialogManager.OnClickButton, and Escape goes through Input.PressKey. Private scene parts are
 * read by reflection through Part. The tests use GameServerFixture's URL with Application.version
 * set to 2.0.0, and Dispose restores the server, the version and BillingStore.Paid. Load refreshes
 * the static scene field on every scene load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Billing;
using Client.Framework.Ad;
using Client.Framework.DebugSystem;
using Client.Framework.Localization;
using Client.Framework.Scripts;
using Client.Framework.Server;
using Client.Framework.UI.Dialog;
using Client.Game.Controller.Actor;
using Client.Game.Controller.Infection;
using Client.Game.Dialog;
using Client.Game.Model.Master;
using Client.Game.Scene;
using Client.Game.View.Dialog;
using Client.Game.View.Scripts;
using Client.Game.View.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
    // ホストの組み立て役で開き、ボタンは public メソッドで押す
    public class StageSelectTests : IClassFixture<GameServerFixture>, IDisposable
    {
        /// <summary>
        /// Both are captured by field initializers, which run before the constructor body
        /// overwrites them.
        /// </summary>
        private readonly string savedServer = Environment.GetEnvironmentVariable("UNITY_SERVER"), savedVersion = Application.version;
        // 代役のサーバーは 1.5 より前を強制アップデートにする
        public StageSelectTests(GameServerFixture server) { Environment.SetEnvironmentVariable("UNITY_SERVER", server.Url); Application.version = "2.0.0"; }
        /// <summary>
        /// Paid is static, and the shop test sets it to true, so it is reset here.
        /// </summary>
        public void Dispose() { Environment.SetEnvironmentVariable("UNITY_SERVER", savedServer); Application.version = savedVersion; BillingStore.Paid = false; }

        /// <summary>
        /// Static so the static helpers can reach it. It is only valid after Load.
        /// </summary>
        private static StageSelectScene scene;
        private static DialogManager Dialogs { get { return DialogManager.Instance; } }
        /// <summary>
        /// Searches both public and non-public instance fields, so one helper covers every scene
        /// part.
        /// </summary>
        private static T Part<T>(string field) { return (T)typeof(StageSelectScene).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(scene); }
        private static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
        private static bool Active(string name) { return GameObject.Find(name) != null; }
        private static StageFrameContainer Frame(int stage) { return GameObject.Find("Stage" + stage).GetComponent<StageFrameContainer>(); }
        /// <summary>
        /// The active "Forword" child marks the frontmost open stage.
        /// </summary>
        private static bool Forword(int stage) { return Frame(stage).transform.Find("Forword").gameObject.activeSelf; }
        /// <summary>
        /// First throws when no DialogMessage text exists, so call it only while a dialog is open.
        /// </summary>
        private static string Message() { return Dialogs.GetComponentsInChildren<Text>().First(t => t.name == "DialogMessage").text; }
        private static string L(string key) { return LocalizeManager.Instance.GetText(key); }
        private static void Answer(int button) { Dialogs.OnClickButton(button); Play.Frames(1); }
        private static void Key() { Input.PressKey(KeyCode.Escape); Play.Frames(1); }
        /// <summary>
        /// Clicks stage 1's frame, then feeds the result to the start dialog as if one of its
        /// buttons was pressed.
        /// </summary>
        private static void Pick(StageStartDialog.Result result) { Frame(1).OnClick(); Part<StageStartDialog>("stageStartDialog").OnClick(result); }

        // prefs を入れてからシーンを開く (起動処理も毎回最初から)
        private static void Open(Action prefs = null)
        {
            Play.Reset();
            typeof(SceneBase).GetField("initalized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Host.SceneKit.RegisterAll();
            // Set after RegisterAll so it replaces the registered play-scene builder.
            Engine.SceneBuilders["ZombieScene"] = () => { }; // プレイシーンの中身は要らない
            prefs?.Invoke();
            Load();
        }

        private static void Load()
        {
            Application.LoadLevel("StageSelectScene");
            // Either the stage frames appear or a dialog shows first, such as the new-stage
            // notice. Two more frames let the layout settle before the scene is looked up.
            Assert.True(Play.Until(() => Active("Stage1") || Dialogs.IsActive()));
            Play.Frames(2);
            scene = Object.FindObjectOfType<StageSelectScene>();
        }

        [Fact]
        public void ScreenShowsPagesFramesTextsAndSlides()
        {
            // A forward stage of 45 yields pages holding 30 and 15 frames. Frame 3 shows its
            // number, score and CLEAR.
            Open(() => { PlayerPrefs.SetInt("ForwordStage", 45); PlayerPrefs.SetInt("CurrentPoint", 7); StageInfo.Instance.SetScore(3, 120); StageInfo.Instance.SetResult(3, StageInfo.Result.Clear); });
            var pages = GameObject.Find("ContentRoot").transform.Cast<Transform>().ToList();
            Assert.Equal(new[] { 30, 15 }, pages.Select(p => p.childCount));
            Assert.Equal(new[] { "3", "120", "CLEAR" }, Frame(3).GetComponentsInChildren<Text>().Take(3).Select(t => t.text));
            // Of stages 1 to 45, only 45 shows the forward marker.
            Assert.Equal(new[] { 45 }, Enumerable.Range(1, 45).Where(Forword));
            Assert.Equal("ID : " + UserIdManager.Instance.userId + "  ver 2.0.0", Part<Text>("infomationText").text);
            // With no item preference set, the count shows 3. The Fast start test later takes it
            // to 2.
            Assert.Equal("x3", Text("FastItemCount"));
            Assert.Equal(":7", Text("PointCount"));

            // The view opens on the second page, where only the left button is shown. Sliding left
            // reaches page one, which has no left button.
            Assert.True(Active("LeftButton") && !Active("RightButton"));
            scene.OnClickLeft();
            Assert.True(Play.Until(() => Active("RightButton")));
            Assert.Equal(GameObject.Find("Pivot1").transform.localPosition, pages[0].localPosition);
            scene.OnClickLeft();
            Play.Frames(5);
            Assert.False(Active("LeftButton"));
            scene.OnClickRight();
            Assert.True(Play.Until(() => Active("LeftButton")));
            // Pages are spaced 640 units apart.
            Assert.Equal(640f, pages[1].localPosition.x - pages[0].localPosition.x);
        }

        [Fact]
        public void NewStageOpensOnce()
        {
            var log = Play.CaptureLog();
            // A cleared forward stage 10 opens stage 11 once. Reloading shows no second notice,
            // and the forward stage stays 11.
            Open(() => { PlayerPrefs.SetInt("ForwordStage", 10); StageInfo.Instance.SetResult(10, StageInfo.Result.Clear); });
            Assert.Equal("Stage 11 is now open!", Message());
            Answer(1);
            Assert.True(Forword(11));
            Load();
            Assert.Single(log, l => l.Contains("is now open"));
            Assert.Equal(11, StageInfo.Instance.GetForwordStage());
        }

        [Fact]
        public void StageStartsNormalFastAndAfterAVideo()
        {
            // Starting normally lowers MovieInterval from 2 to 1. A fast start then spends an item
            // (3 to 2), sets FastEnable and lowers the interval to 0.
            Open(() => PlayerPrefs.SetInt("MovieInterval", 2));
            Pick(StageStartDialog.Result.Normal);
            Assert.Equal(1, StageInfo.Instance.GetCurrentStage());
            Assert.Equal(1, PlayerPrefs.GetInt("MovieInterval"));
            Assert.True(Play.Until(() => Application.loadedLevelName == "ZombieScene"));

            Load();
            Pick(StageStartDialog.Result.Fast);
            Answer(1);
            Assert.Equal(2, PlayerPrefs.GetInt("FastItemCount"));
            Assert.Equal("FastEnable", PlayerPrefs.GetString("FastEnable"));
            Assert.Equal(0, PlayerPrefs.GetInt("MovieInterval"));

            Open();
            // With the interval at 0 after the reset, a movie fast start sets FastEnable once the
            // video ends and sets the interval back to 2.
            Pick(StageStartDialog.Result.MovieFast);
            Answer(1);
            Assert.True(Play.Until(() => PlayerPrefs.HasKey("FastEnable")));
            Assert.Equal(2, PlayerPrefs.GetInt("MovieInterval"));
            Assert.True(Play.Until(() => Application.loadedLevelName == "ZombieScene"));

            Open();
            Pick(StageStartDialog.Result.MovieFast);
            // With AdVideoManager destroyed the video cannot run. The error dialog shows and
            // FastEnable is not set.
            Object.Destroy(AdVideoManager.Instance.gameObject); // 動画が出せなくなった
            Answer(1);
            Assert.Equal(L("DIALOG_MOVIE_ERROR"), Message());
            Assert.False(PlayerPrefs.HasKey("FastEnable"));
        }

        [Fact]
        public void StartDialogOffersOnlyWhatCanBeUsed()
        {
            // With MovieInterval 1 and a Show argument of 0, neither fast button is shown, and
            // clicking them anyway does not call back.
            Open(() => PlayerPrefs.SetInt("MovieInterval", 1));
            var dialog = Part<StageStartDialog>("stageStartDialog");
            Func<string, bool> shown = name => dialog.transform.Find(name).gameObject.activeSelf;
            bool picked = false;
            dialog.Show(1, 0, r => picked = true);
            Assert.False(shown("FastButton") || shown("MovieFastButton"));
            dialog.OnClick(StageStartDialog.Result.Fast);
            dialog.OnClick(StageStartDialog.Result.MovieFast);
            Assert.False(picked);
            PlayerPrefs.SetInt("MovieInterval", 0);
            // With the interval at 0 and an argument of 1 both are shown. Once AdVideoManager is
            // gone, the movie option is hidden again.
            dialog.Show(1, 1, r => picked = true);
            Assert.True(shown("FastButton") && shown("MovieFastButton"));
            Object.Destroy(AdVideoManager.Instance.gameObject);
            dialog.Show(1, 1, r => picked = true);
            Assert.False(shown("MovieFastButton"));
            dialog.OnClickClose();
            Assert.False(picked || dialog.IsActive());
        }

        [Fact]
        public void VideoGivesAnItemThenLocksTheButton()
        {
            Open();
            // Watching the video raises the fast items from 3 to 4. The button then hides behind a
            // countdown of about five minutes, which the pattern allows as 04 or 05.
            scene.OnClickMovie();
            Answer(1);
            Assert.True(Play.Until(() => Dialogs.IsActive()));
            Assert.Equal(L("STAGE_SELECT_DIALOG_GETTED_ITEM"), Message());
            Assert.Equal("x4", Text("FastItemCount"));
            Answer(1);
            Assert.True(Play.Until(() => !Active("MovieButton"), 3));
            Assert.Matches("^Next video 0[45]:[0-5][0-9]$", Text("MovieButtonText"));

            // Without the video manager the error dialog shows and the item count stays at 4.
            Object.Destroy(AdVideoManager.Instance.gameObject);
            scene.OnClickMovie();
            Answer(1);
            Assert.Equal(L("DIALOG_MOVIE_ERROR"), Message());
            Assert.Equal(4, PlayerPrefs.GetInt("FastItemCount"));
        }

        [Fact]
        public void ShopGrantsOnlyPaidPurchases()
        {
            var log = Play.CaptureLog();
            Open();
            scene.OnClickBuy();
            var shop = Part<PurchaseDialog>("purchaseDialog");
            Assert.Equal("[Fast item x5]", Text("Item1"));
            // While BillingStore.Paid is false, neither purchase grants anything: the count stays
            // 3, there is no RemoveAd and no dialog.
            shop.OnClickBuy(1);
            shop.OnClickBuy(0);
            Assert.Equal(3, PlayerPrefs.GetInt("FastItemCount"));
            Assert.False(Dialogs.IsActive() || PlayerPrefs.HasKey("RemoveAd"));

            BillingStore.Paid = true;
            // Once paid, item 1 adds 5 (3 to 8). Item 0 stores RemoveAd and the banner log ends
            // with it hidden.
            shop.OnClickBuy(1);
            Answer(1);
            Assert.Equal("x8", Text("FastItemCount"));
            shop.OnClickBuy(0);
            Assert.Equal("RemoveAd", PlayerPrefs.GetString("RemoveAd"));
            Assert.Equal(L("PURCHASE_DIALOG_SUCCESS_REMOVE_AD"), Message());
            Assert.Contains("banner hidden", log.Last(l => l.Contains("[GoogleMobileAds] banner")));
        }

        [Fact]
        public void CollectionMenuAndBackKey()
        {
            // Getting cat index 1 lists index 0 as unknown and counts 1 of 2.
            Open(() => { PlayerPrefs.SetInt("ForwordStage", 20); PlayerPrefs.SetInt("StageSelectSceneStage20", 1); CharaTypeController.Instance.GettedCatIndex(1); });
            scene.OnClickCollection();
            Assert.Equal("???\nWhite Cat", Text("List"));
            Assert.Equal("1/2", Text("Count"));
            Part<CollectionDialog>("collectionDialog").OnClickClose();
            Play.Frames(1);

            // Escape opens the menu, and while it is open a stage click does not open the start
            // dialog. A second Escape closes it, and with an OK dialog showing, Escape does not
            // open the menu.
            Key();
            Assert.True(Active("Menu"));
            Frame(1).OnClick();
            Assert.False(Part<StageStartDialog>("stageStartDialog").IsActive());
            Key();
            Assert.False(Active("Menu"));
            Dialogs.ShowOkDialog("", "x", () => { });
            Key();
            Assert.False(Active("Menu"));
        }

        [Fact]
        public void Stage20StoryPlaysOnceUnderItsOwnLabel()
        {
            var log = Play.CaptureLog();
            // 他のラベル (StageSelectSceneStage10) のフラグは関係ない
            Open(() => { PlayerPrefs.SetInt("ForwordStage", 20); PlayerPrefs.SetInt("StageSelectSceneStage10", 1); });
            Assert.True(Active("CollectionButton"));
            Assert.Contains("banner hidden", log.Last(l => l.Contains("[GoogleMobileAds] banner")));
            Assert.Equal("The town has gone quiet.", Text("Message"));
            var container = Part<StageSelectSceneScriptEngineContainer>("scriptContainer");
            container.OnClickNext();
            container.OnClickNext();
            Assert.Equal("From stage 20 on, the cats you find are kept in the collection.", Text("Message"));
            container.OnClickNext();
            Assert.True(Active("CollectionDialog") && !Active("ScriptContainer"));
            Part<CollectionDialog>("collectionDialog").OnClickClose();
            Assert.Equal(1, PlayerPrefs.GetInt("StageSelectSceneStage20"));

            // Clearing the Stage10 flag and reloading shows the Stage20 flag alone prevents a
            // replay, so the script plays only once in the log.
            PlayerPrefs.SetInt("StageSelectSceneStage10", 0);
            Load();
            Assert.True(Active("CollectionButton") && !Active("ScriptContainer"));
            Assert.Single(log, l => l == "ScriptEngine.Play StageSelectSceneStage20");
        }

        /// <summary>
        /// Handles only "text" commands and returns false for the rest, so the engine moves past
        /// them. It keeps onFinished in next so the test advances each step by hand, and records
        /// Close as "closed".
        /// </summary>
        private class Recorder : ScriptEngineContainer
        {
            public List<string> seen = new List<string>();
            public Action next;
            public override bool Execute(string command, string args, Action onFinished)
            {
                if (command != "text") return false;
                seen.Add(args);
                next = onFinished;
                return true;
            }
            public override void Close() { seen.Add("closed"); }
        }

        [Fact]
        public void ScriptEngineRunsInOrderSkipsUnknownAndCountsClears()
        {
            Play.Reset();
            var engine = ScriptEngine.Instance;
            // Before Initialize the default label data includes StageSelectSceneStage20. After
            // Initialize with the masters below it does not, so Initialize replaces the labels.
            Assert.True(engine.IsExistLabel("StageSelectSceneStage20")); // プレイシーンは Initialize しない
            var commands = new ScriptCommandMaster();
            // Rows are listed out of order and run by index: "hi", then shake (which Recorder
            // declines), then "{n} left" with n = 3, giving "3 left".
            commands.Load("[{\"label\":\"A\",\"index\":2,\"command\":\"text\",\"args\":\"{n} left\"},{\"label\":\"A\",\"index\":1,\"command\":\"shake\",\"args\":\"\"},{\"label\":\"A\",\"index\":0,\"command\":\"text\",\"args\":\"hi\"}]");
            var vars = new ScriptVarMaster();
            vars.Load("[{\"name\":\"n\",\"value\":\"3\"}]");
            var recorder = new GameObject("R").AddComponent<Recorder>();
            engine.Initialize(recorder, commands, vars);
            Assert.False(engine.IsExistLabel("StageSelectSceneStage20"));
            int finished = 0;
            engine.Play("A", () => finished++);
            recorder.next();
            // After the first step the label is neither cleared nor finished.
            Assert.Equal(0, engine.GetClearFlagCount("A") + finished);
            recorder.next();
            Assert.Equal(new[] { "hi", "3 left", "closed" }, recorder.seen);
            // A product of 1 means both the clear count and the finish count are exactly 1 after
            // the second step.
            Assert.Equal(1, engine.GetClearFlagCount("A") * finished);
            engine.Play("A", () => finished++);
            recorder.next();
            recorder.next();
            // Playing the label again raises its clear count to 2.
            Assert.Equal(2, engine.GetClearFlagCount("A"));
        }

        [Fact]
        public void DebugMenuEntries()
        {
            string saved = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");
            // The debug menu needs the debug build flag, which is restored in finally.
            Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", "1");
            try
            {
                Func<DebugMenuBase> menu = () => Object.FindObjectOfType<DebugMenuBase>();
                Open();
                // The points entry with "50" shows ":50" once the scene reloads.
                Assert.True(menu().Run("ポイント", "50"));
                Assert.True(Play.Until(() => Active("Stage1") && Text("PointCount") == ":50"));
                // forwardStage 12 makes stage 12 open, its result Open and the current stage 12.
                menu().Run("forwardStage", "12");
                Assert.True(Play.Until(() => Active("Stage12")));
                Assert.Equal(StageInfo.Result.Open, StageInfo.Instance.GetResult(12));
                Assert.Equal(12, StageInfo.Instance.GetCurrentStage());

                foreach (var entry in new[] { "チュートリReset", "StageReset", "MasterReload" })
                {
                    // Each entry starts from the same flags and sends the game back to BootScene.
                    // The three equality checks require each kind of data to be cleared only by
                    // its own entry.
                    Open(() => { PlayerPrefs.SetInt("GameSceneStage6", 1); PlayerPrefs.SetInt("StageSelectSceneStage15", 1); PlayerPrefs.SetInt("MaterForceUpdated", 1); PlayerPrefs.SetInt("ForwordStage", 5); });
                    menu().Run(entry);
                    Assert.True(Play.Until(() => Application.loadedLevelName == "BootScene"));
                    Assert.Equal(entry == "チュートリReset", PlayerPrefs.GetInt("GameSceneStage6") + PlayerPrefs.GetInt("StageSelectSceneStage15") == 0);
                    Assert.Equal(entry == "StageReset", StageInfo.Instance.GetForwordStage() == 0);
                    Assert.Equal(entry == "MasterReload", PlayerPrefs.GetInt("MaterForceUpdated") == 0);
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("UNITY_DEBUG_BUILD", saved);
            }
        }
    }
}
