using System.Collections.Generic;
using Client.Framework.Behaviours.UI;
using Client.Framework.Core;
using Client.Game.Controller;
using Client.Game.Dialog;
using Client.Game.Scene;
using Client.Game.Scene.Zombie;
using Client.Game.View.Dialog;
using Client.Game.View.Scripts;
using Client.Game.View.UI;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // ステージ選択: 30 ステージで 1 ページ (枠 StageN: `click Stage3 OnClick`)、ページ送り (OnClickLeft/OnClickRight)、
    // ボタン (`click StageSelectScene OnClickBuy|OnClickMovie|OnClickCollection|OnClickMenu`)、
    // ステージ開始 (`click StageStartDialog OnClick Normal|Fast|MovieFast`、OnClickClose)、課金 (`click PurchaseDialog OnClickBuy N`)、
    // コレクション (`click CollectionDialog OnClickClose`)、メニュー (`click Menu OnCancel`)、スクリプトの文 (`click ScriptContainer OnClickNext`)
    public static class StageSelectSceneBuilder
    {
        public static void Build()
        {
            var sheet = SceneKit.Prefab("Prefabs/StageSelect/StageSheet", SceneKit.Create("StageSheet"));
            sheet.AddComponent<SystemBehaviour>();
            var frame = SceneKit.Create("StageFrame");
            SceneKit.Add<StageFrameContainer>(frame, new
            {
                stageText = SceneKit.Text("Number", frame.transform),
                scoreText = SceneKit.Text("Score", frame.transform),
                resultText = SceneKit.Text("Result", frame.transform),
                forwordMark = SceneKit.Text("Forword", frame.transform, "NEW").gameObject,
            });
            SceneKit.Prefab("Prefabs/StageSelect/StageFrame", frame);

            var canvas = SceneKit.Create("Canvas").transform;
            var contentRoot = SceneKit.Create("ContentRoot", canvas).transform;
            var pivotList = new List<Transform>();
            for (int i = 0; i < 3; i++)
            {
                var pivot = SceneKit.Create("Pivot" + i, canvas).transform;
                pivot.localPosition = new Vector3(-320f + 320f * i, 0f, 0f);
                pivotList.Add(pivot);
            }
            var leftButton = SceneKit.Text("LeftButton", canvas, "[<]").gameObject;
            var rightButton = SceneKit.Text("RightButton", canvas, "[>]").gameObject;
            var fastItemCountText = SceneKit.Text("FastItemCount", canvas);
            var pointCountText = SceneKit.Text("PointCount", canvas);
            SceneKit.Text("MenuButton", canvas, "[Menu]");
            var purchaseButton = SceneKit.Add<ButtonInteractObserver>(SceneKit.Text("PurchaseButton", canvas, "[Shop]").gameObject);
            var collectionButton = SceneKit.Add<ButtonInteractObserver>(SceneKit.Text("CollectionButton", canvas, "[Collection]").gameObject);

            var timer = SceneKit.Create("AdVideoTimerButton", canvas);
            var adVideoTimerButton = SceneKit.Add<AdVideoTimerButton>(timer, new
            {
                movieButton = SceneKit.Add<ButtonInteractObserver>(SceneKit.Text("MovieButton", timer.transform, "[Video]").gameObject),
                buttonText = SceneKit.Text("MovieButtonText", timer.transform, "Video: +1 item"),
            });

            var start = SceneKit.Create("StageStartDialog", canvas, false);
            var fastButton = SceneKit.Text("FastButton", start.transform, "[Fast]").gameObject;
            var stageStartDialog = SceneKit.Add<StageStartDialog>(start, new
            {
                stageText = SceneKit.Text("StageText", start.transform),
                fastItemCountText = SceneKit.Text("FastCount", fastButton.transform),
                fastButton,
                movieFastButton = SceneKit.Text("MovieFastButton", start.transform, "[Video fast]").gameObject,
            });
            SceneKit.Text("NormalButton", start.transform, "[Start]");
            SceneKit.Text("CloseButton", start.transform, "[Close]");

            var purchase = SceneKit.Create("PurchaseDialog", canvas, false);
            var itemTextList = new List<Text>();
            for (int i = 0; i < 3; i++)
            {
                itemTextList.Add(SceneKit.Text("Item" + i, purchase.transform));
            }
            SceneKit.Text("CloseButton", purchase.transform, "[Close]");
            var purchaseDialog = SceneKit.Add<PurchaseDialog>(purchase, new { itemTextList });

            var collection = SceneKit.Create("CollectionDialog", canvas, false);
            var collectionDialog = SceneKit.Add<CollectionDialog>(collection, new
            {
                listText = SceneKit.Text("List", collection.transform),
                countText = SceneKit.Text("Count", collection.transform),
            });
            SceneKit.Text("CloseButton", collection.transform, "[Close]");

            var menu = SceneKit.Create("Menu", canvas, false);
            var infomationText = SceneKit.Text("Infomation", menu.transform);
            SceneKit.Text("CloseButton", menu.transform, "[Close]");
            var stageSelectMenuContainer = SceneKit.Add<StageSelectMenuContainer>(menu);

            var script = SceneKit.Create("ScriptContainer", canvas, false);
            var scriptContainer = SceneKit.Add<StageSelectSceneScriptEngineContainer>(script, new
            {
                messageText = SceneKit.Text("Message", script.transform),
            });
            SceneKit.Text("Tap", script.transform, "[Tap]");

            SceneKit.Add<PurchaserController>("PurchaserController", null, new { purchaseDialog });

            var scene = SceneKit.Create("StageSelectScene");
            SceneKit.Add<StageSelectScene>(scene, new
            {
                contentRoot,
                stageSheetPrefab = sheet,
                framePrefab = frame,
                scriptContainer,
                pivotList,
                leftButton,
                rightButton,
                purchaseButton,
                collectionButton,
                fastItemCountText,
                infomationText,
                pointCounttext = pointCountText,
                stageStartDialog,
                purchaseDialog,
                collectionDialog,
                adVideoTimerButton,
                stageSelectMenuContainer,
            });
            scene.AddComponent<StageSelectSceneDebug>();
        }
    }
}
