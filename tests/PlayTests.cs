/*
 * Drives the play scene end to end by resetting the engine, registering the host scene builders,
 * applying optional preference setup and loading a scene, then stepping frames until the state
 * machine reports Idle or Telop. Grid cells become screen presses through Touch and Route, and
 * assertions read UI text objects found by name, such as the Row labels and the telop fields. The
 * constructor points UNITY_SERVER at a loopback port that was bound and then released, and Dispose
 * puts the old value back. Engine state is static and shared, so each scenario starts from Open,
 * or from Playing after a scene change.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Client;
using Client.Framework.Scene;
using Client.Framework.Server;
using Client.Game.Controller.Actors;
using Client.Game.Controller.Infection;
using Client.Game.Controller.Timer;
using Client.Game.Scene;
using Client.Game.Scene.Zombie;
using Client.Game.View.Common;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // プレイシーンをホストの組み立て役で開き、タッチとフレームで遊ぶ。サーバーは誰も待たないポート (通信はすぐ失敗する)
    public class PlayTests : IDisposable
    {
        /// <summary>
        /// Captured when the test object is built so Dispose can restore it exactly, including
        /// setting it back to null when it was unset.
        /// </summary>
        private readonly string savedServer = Environment.GetEnvironmentVariable("UNITY_SERVER");

        public PlayTests()
        {
            // Port 0 makes the OS choose a free loopback port. Stopping the listener right after
            // reading the port leaves that port with nothing bound to it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Environment.SetEnvironmentVariable("UNITY_SERVER", "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port);
            listener.Stop();
        }

        public void Dispose() { Environment.SetEnvironmentVariable("UNITY_SERVER", savedServer); }

        /// <summary>
        /// Looked up on every access because each level load can create a new ZombieScene. Finish
        /// compares two lookups to notice that a reload happened.
        /// </summary>
        private static ZombieScene Scene { get { return UnityEngine.Object.FindObjectOfType<ZombieScene>(); } }
        private static HumanActorManager Actors { get { return HumanActorManager.Instance; } }
        /// <summary>
        /// Yields null while the scene or its fsmController is missing, so polling predicates can
        /// run during a load without throwing.
        /// </summary>
        private static string State { get { return Scene == null || Scene.fsmController == null ? null : Scene.fsmController.currentStateName; } }
        /// <summary>
        /// Throws when no object of that name exists, so callers must only use it once the UI is
        /// built.
        /// </summary>
        private static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }
        // 行ごとの地図 (道の * は床として)
        private static string Map() { return string.Join("/", Enumerable.Range(0, 12).Select(y => Text("Row" + y))).Replace('*', '.'); }
        /// <summary>
        /// Cells are 80 pixels wide, the press lands on the cell centre (+40), and y is flipped
        /// from 1096. For example, cell (3,9) presses at (280, 376). Each touch advances one frame
        /// so the drag registers cell by cell.
        /// </summary>
        private static void Touch(int x, int y) { Input.Press(80 * x + 40, 1096 - 80 * y); Play.Frames(1); }
        /// <summary>
        /// Takes flat x,y pairs and so expects an even count of values. The press stays down across
        /// all cells and is released only at the end, then two frames let the route settle.
        /// </summary>
        private static void Route(params int[] xy) { for (int i = 0; i < xy.Length; i += 2) Touch(xy[i], xy[i + 1]); Input.Release(); Play.Frames(2); }

        // 起動からやり直し、prefs を入れてから scene を開いてプレイ (Idle) になるまで進める
        private static ZombieScene Open(Action prefs = null, string scene = "ZombieScene")
        {
            // Reset comes first, so the preference setup below is written into the fresh state.
            Play.Reset();
            // Clears SceneBase's private static "initalized" flag by reflection so the next scene
            // repeats its first-start setup after the reset. The field name must match the
            // spelling in SceneBase.
            typeof(SceneBase).GetField("initalized", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
            Host.SceneKit.RegisterAll();
            // Runs after registration and before the load, so the scene reads the injected
            // preferences when it starts.
            prefs?.Invoke();
            Application.LoadLevel(scene);
            return Playing();
        }

        private static ZombieScene Playing()
        {
            // Telop is also accepted because a stage can end at once. In the Lives test, zero
            // lives shows the result telop right at the start.
            Assert.True(Play.Until(() => State == "Idle" || State == "Telop"));
            return Scene;
        }

        // 結果のテロップを待ち、次のシーンが読まれるまで進める
        private static string Finish(string title, string mission = "")
        {
            // Kept so the last wait can detect a new instance even when the next level is
            // ZombieScene again.
            var old = Scene;
            // The longer limit allows a stage to run its whole timer before the result telop
            // appears.
            Assert.True(Play.Until(() => State == "Telop", 30));
            Assert.Equal(title, Text("TelopTitle"));
            Assert.Equal(mission, Text("TelopMission"));
            // A new ZombieScene instance or a different level name both end the wait. This covers
            // both replaying a play stage and moving to another scene.
            Assert.True(Play.Until(() => Scene != old || Application.loadedLevelName != "ZombieScene"));
            return Application.loadedLevelName;
        }

        [Fact]
        public void Play_HumansWalkRouteInfectsWindUpRewindsTimerCounts()
        {
            var scene = Open();
            Assert.Equal(1, scene.currentStage);
            Assert.Equal("30", scene.timerText.text);
            // In the row strings, 'h' marks a human and 'P' the player.
            Assert.Equal("#..h...#", Text("Row8"));
            Assert.Equal("#..P...#", Text("Row10"));

            // なぞった隣のマスが道になり、プレイヤーは先頭から歩き出す。離れたマスは道にならない
            Route(2, 10, 1, 10, 5, 5, 1, 9, 1, 8);
            // (5,5) is not next to the path and does not appear in the list, while (1,9) and (1,8)
            // continue it from (1,10).
            Assert.Equal(new[] { "1,10", "1,9", "1,8" }, scene.routeController.routeList.Select(t => t.x + "," + t.y));

            // 巻き戻しボタンを押している間は誰も動かず、0.1 秒ごとに道の最後のマスが消える。矢印は隠れる
            string map = Map();
            Input.Press(480, 88);
            // Five frames of 0.06 s are 0.3 s. At one cell per 0.1 s this removes the two trailing
            // cells, which leaves only 1,10.
            Play.Frames(5, 0.06f);
            Assert.Equal(new[] { "1,10" }, scene.routeController.routeList.Select(t => t.x + "," + t.y));
            // An unchanged map shows that no actor moved while the button was held.
            Assert.Equal(map, Map());
            Assert.False(SlideArrowContainer.Instance.IsActive());
            Input.Release();
            Play.Frames(2);
            Assert.True(SlideArrowContainer.Instance.IsActive());

            // 人間は出口へ歩き、時間は減る
            Play.Frames(30);
            Assert.DoesNotContain('h', Text("Row8"));
            Assert.InRange(scene.restTime, 28.3f, 28.5f);
            // The label shows the remaining time rounded up, so 28.4 displays "29".
            Assert.Equal(Mathf.CeilToInt(scene.restTime).ToString(), scene.timerText.text);

            // 追いかけて触れると人間はゾンビになる
            Route(2, 10, 3, 10, 3, 9, 3, 8, 3, 7, 3, 6, 3, 5, 3, 4, 3, 3, 3, 2);
            // Waits for the count to reach 2. The next checks confirm that no humans are left,
            // either in the count or on the map.
            Assert.True(Play.Until(() => Actors.GetBlackCount() == 2));
            Assert.Equal(0, Actors.GetRestHumanCount());
            Assert.DoesNotContain('h', Map());
        }

        [Fact]
        public void Outcome_ClearFailExitDeathAndNextScenes()
        {
            // 全員感染でクリア: スコア、結果、最前線、進み具合を保存して次のステージへ
            var scene = Open();
            // Heads straight up column 3 from the player. Infecting everyone is expected to give a
            // score of 100 and move the forward stage from 1 to 2.
            Route(3, 9, 3, 8, 3, 7, 3, 6, 3, 5);
            Assert.Equal("ZombieScene", Finish("Infected.", "Infection rate 100%"));
            Assert.Equal(100, StageInfo.Instance.GetScore(1));
            Assert.Equal(StageInfo.Result.Clear, StageInfo.Instance.GetResult(1));
            Assert.Equal(2, StageInfo.Instance.GetForwordStage());
            Assert.Equal(1, StageProgressManager.Instance.GetSuccessCount(1));

            // ステージ 2: 誰も感染させずに時間切れは失敗、同じステージをやり直す
            scene = Playing();
            Assert.Equal(2, scene.currentStage);
            Assert.Equal("ZombieScene", Finish("Failed."));
            Assert.Equal(2, Playing().currentStage);
            Assert.Equal(1, StageProgressManager.Instance.GetFailedCount(2));

            // 人間が出口に着くと失敗 (ステージ 1 を放っておく)
            Open(() => StageInfo.Instance.SetCurrentStage(1));
            // With no input, a human reaches the exit and firstExitActor becomes non-null.
            Assert.True(Play.Until(() => Actors.firstExitActor != null, 30));
            Assert.Equal("ZombieScene", Finish("Failed."));

            // 壁に踏み込むと死んで失敗
            Open(() => StageInfo.Instance.SetCurrentStage(1));
            // A single step from the player's row 10 down into row 11.
            Route(3, 11);
            Assert.True(Scene.routeController.playerDead);
            Assert.Equal("ZombieScene", Finish("Failed."));

            // 最前線の 19 をクリアすると、20 の物語 (ラベル StageSelectSceneStage20) がまだならステージ選択へ
            Action at19 = () => { StageInfo.Instance.SetForwordStage(19); StageInfo.Instance.SetCurrentStage(19); PlayerPrefs.SetInt("StageSelectSceneStage10", 1); };
            // Setting debugResult to 1 gives a clear with a 0% infection rate, so the next-scene
            // choice can be tested without playing the stage.
            Open(at19).debugResult = 1;
            Assert.Equal("StageSelectScene", Finish("Infected.", "Infection rate 0%"));
            Assert.Equal(20, StageInfo.Instance.GetCurrentStage());
            // Adding the Stage20 flag marks the story as seen, so the clear continues straight
            // into ZombieScene.
            Open(() => { at19(); PlayerPrefs.SetInt("StageSelectSceneStage20", 1); }).debugResult = 1;
            Assert.Equal("ZombieScene", Finish("Infected.", "Infection rate 0%"));

            // 最後のステージのクリアはエンディングへ
            Open(() => { StageInfo.Instance.SetForwordStage(20); StageInfo.Instance.SetCurrentStage(20); }).debugResult = 1;
            Assert.Equal("EndingScene", Finish("Infected.", "Infection rate 0%"));
            // The ending scene is expected to run with lastStage set.
            Assert.True(Playing().lastStage);
        }

        [Fact]
        public void Ending_BagsEndTheGameThenStoryLinesPerTapThenTitle()
        {
            // SceneManager は (ゲームと同じく) シーンより先にある
            var scene = Open(() => { StageInfo.Instance.SetCurrentStage(20); SceneManager.Instance.IsFading(); }, "EndingScene");
            // A longer path through the EndingScene layout that infects every human there, which
            // is expected to record a score of 100 for stage 20.
            Route(3, 9, 3, 8, 3, 7, 3, 6, 4, 6, 4, 5, 4, 4, 3, 4, 2, 4, 2, 3, 2, 2, 2, 1, 1, 1);
            Assert.True(Play.Until(() => State == "Ending", 20));
            Assert.Equal(100, StageInfo.Instance.GetScore(20));
            Assert.Equal(StageInfo.Result.Clear, StageInfo.Instance.GetResult(20));

            // Capture starts before the story so the final check can count scene loads over the
            // whole sequence.
            var log = Play.CaptureLog();
            string[] lines = { "The last people in town have turned.", "The streets are quiet now.", "But beyond the river, another town is waking up.", "Thank you for playing." };
            Assert.True(Play.Until(() => Text("ScenarioText") == lines[0]));
            Assert.False(scene.menuContainer.activeSelf || scene.timerText.gameObject.activeSelf);
            Assert.Equal(Color.white.ToString(), GameObject.Find("ScenarioBack").GetComponent<Image>().color.ToString());
            // Each pass waits 80 frames, checks that the line has not moved on by itself, taps,
            // then waits for the next line. After the last line it waits for TitleScene instead.
            // The lambda reads i within its own pass.
            for (int i = 1; i <= lines.Length; i++)
            {
                Play.Frames(80);
                Assert.Equal(lines[i - 1], Text("ScenarioText"));
                Input.Press(320, 600);
                Play.Frames(1);
                Input.Release();
                Assert.True(Play.Until(() => i < lines.Length ? Text("ScenarioText") == lines[i] : Application.loadedLevelName == "TitleScene"));
            }
            Play.Frames(60);
            // Exactly one TitleScene load entry after 60 more frames means the final tap did not
            // start a second transition.
            Assert.Single(log, "[scene] TitleScene");
        }

        [Fact]
        public void Lives_FailUsesOneNoneLeftFailsAtOnceLifeItemGivesOne()
        {
            // A fresh start has 3 lives. One failure leaves 2, both in the scene and in
            // LifeCountController.
            Assert.Equal(3, Open().currentLife);
            Route(3, 11);
            Finish("Failed.");
            Assert.Equal(2, Playing().currentLife);
            Assert.Equal(2, LifeCountController.Instance.Life);

            // ライフが無ければ始まってすぐ失敗し、0 より減らない
            Open(() => PlayerPrefs.SetInt("LifeCount", 0));
            Assert.Equal("Failed.", Text("TelopTitle"));
            // Almost no play time has passed, which shows the failure came at start and not from
            // the timer.
            Assert.True(Scene.playTime < 0.1f);

            // ライフのアイテム (300) を受け取ると一つ戻り、次のステージ開始から遊べる
            ItemInventory.Instance.Add(300, 1, "");
            ItemInventory.Instance.Recieve(0);
            Assert.Equal(1, LifeCountController.Instance.Life);
            Finish("Failed.");
            Assert.Equal(1, Playing().currentLife);
            Assert.Equal(1, LifeCountController.Instance.Life);
            // After 30 frames the state is still Idle, so the new stage did not fail at once the
            // way a zero-life start does.
            Play.Frames(30);
            Assert.Equal("Idle", State);
        }

        [Fact]
        public void FastStart_UsedUpByTheStageAndDoublesPlayerSpeed()
        {
            // The preference holds the string "FastEnable" as its flag.
            var scene = Open(() => PlayerPrefs.SetString("FastEnable", "FastEnable"));
            Assert.True(scene.fastStart);
            // Starting the stage consumes the flag by clearing it to "".
            Assert.Equal("", PlayerPrefs.GetString("FastEnable"));
            Assert.Equal(4f, Actors.inputActor.speed);
            Route(3, 9, 3, 8);
            Play.Frames(13);
            // At speed 4 the player has already moved up to row 8 after 13 frames.
            Assert.Equal("#..P...#", Text("Row8"));

            // Reloaded directly, without Open, so preferences persist. Because the flag was
            // consumed, this stage runs at the normal speed 2.
            Application.LoadLevel("ZombieScene");
            Play.Frames(1);
            Assert.False(Playing().fastStart);
            Assert.Equal(2f, Actors.inputActor.speed);
        }
    }
}
