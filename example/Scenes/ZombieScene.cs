/*
 * Builds the play scene entirely in code. It creates a camera and a map object with
 * HumanActorManager, then four slide arrows, then a canvas holding the timer text, a menu, the
 * wind-up and view-toggle buttons, a telop and a scenario panel. Last, it creates a ZombieScene
 * object and passes it references to all of these, so everything it needs exists before it is
 * added. EndingSceneBuilder reuses the same construction, and the only difference is the lastStage
 * flag.
 */
using System.Collections.Generic;
using Client.Framework.Tiled;
using Client.Game.Controller.Actors;
using Client.Game.Scene.Zombie;
using Client.Game.View.Common;
using Client.Game.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // プレイシーン: マップ (Map の Row0.. が行ごとの文字: # 壁, E 出口, B 荷物, * 道, h 人間, z ゾンビ, P プレイヤー)、
    // 残り時間、メニュー、巻き戻しボタン、見え方の切り替え、矢印、テロップ、文章のパネル。
    // マス (x, y) (左から x、上から y) は `touch X Y` の (80x+40, 1096-80y)。道はプレイヤー (または道の最後) の隣から
    // なぞって伸ばす (続けて touch、最後に release)。巻き戻しは `touch 480 88` で押し続け、`release` で離す。
    // 見え方は `click ViewToggle OnClick`、メニューは `click ZombieScene OnClickStageSelect`。
    // エンディングの文は `touch 320 600` / `release` で進める
    public static class ZombieSceneBuilder
    {
        public static void Build()
        {
            // The ordinary play scene is the variant with lastStage false.
            Build(false);
        }

        /// <summary>
        /// lastStage is only forwarded to ZombieScene; nothing else built here depends on it.
        /// </summary>
        internal static void Build(bool lastStage)
        {
            var camera = SceneKit.Add<Camera>("Main Camera");
            SceneKit.Add<HumanActorManager>("Map");

            var arrows = SceneKit.Create("SlideArrowContainer");
            var arrowList = new List<RectTransform>();
            // The arrows are created and listed in this fixed order: up, down, left, right.
            foreach (var name in new[] { "ArrowUp", "ArrowDown", "ArrowLeft", "ArrowRight" })
            {
                arrowList.Add((RectTransform)SceneKit.Create(name, arrows.transform).transform);
            }
            // The arrow list is handed to SlideArrowContainer on the container object that parents
            // the four arrows.
            SceneKit.Add<SlideArrowContainer>(arrows, new { arrowList });

            var canvas = SceneKit.Create("Canvas").transform;
            var timerText = SceneKit.Text("TimerText", canvas);
            var menu = SceneKit.Create("MenuContainer", canvas, false);
            SceneKit.Text("MenuStageSelect", menu.transform, "[Stage select]");

            var windUp = SceneKit.Text("WindUpButton", canvas, "[WIND UP]");
            // The button sits at (480, 88), the same point the wind-up touch uses, so
            // InputManager's hit test finds this button there.
            Place(windUp.gameObject, 480, 88);
            var toggle = SceneKit.Create("ViewToggle", canvas);
            // The toggle sits at (160, 88), left of the wind-up button; the two 160-wide areas do
            // not overlap.
            Place(toggle, 160, 88);
            // ToggleButton switches between the all-view text as its on object and the near-view
            // text as its off object.
            var viewToggle = SceneKit.Add<ToggleButton>(toggle, new
            {
                onObject = SceneKit.Text("ViewAll", toggle.transform, "[View: all]", false).gameObject,
                offObject = SceneKit.Text("ViewNear", toggle.transform, "[View: near]").gameObject,
            });

            var telop = SceneKit.Create("TelopContainer", canvas, false);
            var telopTitleText = SceneKit.Text("TelopTitle", telop.transform);
            var telopMissionText = SceneKit.Text("TelopMission", telop.transform);

            var scenario = SceneKit.Create("ScenarioContainer", canvas);
            var back = SceneKit.Add<Image>("ScenarioBack", scenario.transform);
            // The scenario backdrop starts fully transparent (alpha 0).
            back.color = new Color(0f, 0f, 0f, 0f);
            var bg = SceneKit.Add<Image>("ScenarioBg", scenario.transform);
            var scenarioContainer = SceneKit.Add<ScenarioContainer>(scenario, new { back, bg, text = SceneKit.Text("ScenarioText", scenario.transform) });

            // Created after every other object, so each reference passed below already exists.
            var scene = SceneKit.Create("ZombieScene");
            // The Loader component is added to this same ZombieScene object and passed in with the
            // other references.
            SceneKit.Add<ZombieScene>(scene, new
            {
                lastStage,
                menuContainer = menu,
                timerText,
                scenarioContainer,
                viewToggle,
                windUpButton = windUp.gameObject,
                telopContainer = telop,
                telopTitleText,
                telopMissionText,
                camera,
                loader = scene.AddComponent<Loader>(),
            });
        }

        // ボタンが画面のどこを占めるか (InputManager がタッチをこれで当てる)
        private static void Place(GameObject button, float x, float y)
        {
            // The cast requires the button's transform to be a RectTransform.
            var rect = (RectTransform)button.transform;
            rect.anchoredPosition = new Vector2(x, y);
            // With a size of 160 by 120 centred on (x, y), a button at (480, 88) covers x 400 to
            // 560 and y 28 to 148 in InputManager's hit test.
            rect.sizeDelta = new Vector2(160, 120);
        }
    }

    // エンディング: 最後のマップのプレイシーン (lastStage)。荷物 (B) に着くと物語になる
    public static class EndingSceneBuilder
    {
        public static void Build()
        {
            // The ending is the play scene built with lastStage set to true.
            ZombieSceneBuilder.Build(true);
        }
    }
}
