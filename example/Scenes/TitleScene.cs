using Client.Framework.Behaviours;
using Client.Game.Scene;
using Client.Game.Scene.Zombie;
using UnityEngine;

namespace Host
{
    // タイトル: ブロックと人形の列、スタートボタン、メニュー (OnClickMenu: 0 開く、1 ステージ選択、3 流血、4 プレゼント、
    // 7 閉じる、100 進捗リセット)、オープニングの文。ボタンは `click TitleScene OnPlayButtonClick` / `click TitleScene OnClickMenu N`
    public static class TitleSceneBuilder
    {
        public static void Build()
        {
            var box = SceneKit.Prefab("Prefabs/Title/Box", SceneKit.Create("Box"));
            var doll = SceneKit.Prefab("Prefabs/Title/Doll", SceneKit.Create("Doll"));
            doll.AddComponent<SkinnedMeshRenderer>();
            doll.AddComponent<Animator>();
            doll.AddComponent<AnimationObserver>();

            var camera = SceneKit.Add<Camera>("Main Camera");
            camera.transform.localPosition = new Vector3(0f, 3f, -10f);
            var blockRoot = SceneKit.Create("BlockRoot").transform;
            var dollRoot = SceneKit.Create("DollRoot").transform;

            var canvas = SceneKit.Create("Canvas").transform;
            var titleText = SceneKit.Text("TitleText", canvas, "(title logo)");
            var touchText = SceneKit.Text("TouchText", canvas, "TOUCH TO START");
            var startButton = SceneKit.Text("StartButton", canvas, "[START]");
            var debugMenuButton = SceneKit.Text("MenuButton", canvas, "[MENU]");

            var menu = SceneKit.Create("Menu", canvas, false);
            var menuLanguage = SceneKit.Text("MenuLanguage", menu.transform);
            var menuBlood = SceneKit.Text("MenuBlood", menu.transform);
            var menuPresent = SceneKit.Text("MenuPresent", menu.transform, "[Gift code]");
            SceneKit.Text("MenuStageSelect", menu.transform, "[Stage select]");
            var menuDebugReset = SceneKit.Text("MenuDebugReset", menu.transform, "[Reset progress]");
            SceneKit.Text("MenuClose", menu.transform, "[Close]");

            var openingBg = SceneKit.Create("OpeningBg", canvas, false);
            var openingText = SceneKit.Text("OpeningText", openingBg.transform);

            var scene = SceneKit.Create("TitleScene");
            SceneKit.Add<TitleScene>(scene, new
            {
                camera,
                boxPrefab = box,
                dollPrefab = doll,
                materialList = SceneKit.Materials("White", "Gray", "Brown"),
                blockRoot,
                doolRoot = dollRoot,
                debugMenuButton = debugMenuButton.gameObject,
                debugMenu = menu,
                startButton = startButton.gameObject,
                titleText = titleText.gameObject,
                touchText = touchText.gameObject,
                openingBg,
                openingText,
                menuLanguage,
                menuBloodText = menuBlood,
                menuPresent = menuPresent.gameObject,
                menuDebugReset = menuDebugReset.gameObject,
            });
            scene.AddComponent<TitleSceneDebug>();
        }
    }
}
