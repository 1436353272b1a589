using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    // 広告の見本シーン (i-mobile)。広告そのものは代役の SDK が出すので、画面には出ずログに出る

    // バナー: 上に一つ。二度目からは表示を切り替えるだけ
    public static class BannerSceneBuilder
    {
        public static void Build()
        {
            SceneKit.Add<BannerScene>("BannerScene");
        }
    }

    // 大きいバナー
    public static class BigBannerSceneBuilder
    {
        public static void Build()
        {
            SceneKit.Add<BigBannerScene>("BigBannerScene");
        }
    }

    // アイコン広告 (5 個)
    public static class IconSceneBuilder
    {
        public static void Build()
        {
            SceneKit.Add<IconScene>("IconScene");
        }
    }

    // インタースティシャル: `click InterstitialScene showAd`
    public static class InterstitialSceneBuilder
    {
        public static void Build()
        {
            SceneKit.Add<InterstitialScene>("InterstitialScene");
            SceneKit.Text("ShowAdButton", SceneKit.Create("Canvas").transform, "[Show ad]");
        }
    }

    // 全画面広告: `click FullScreenAdScript showAd`
    public static class FullScreenAdScriptBuilder
    {
        public static void Build()
        {
            SceneKit.Add<FullScreenAdScript>("FullScreenAdScript");
            SceneKit.Text("ShowAdButton", SceneKit.Create("Canvas").transform, "[Show ad]");
        }
    }

    // ネイティブ広告: 3D の文字と板、UI の文字と絵に同じ広告。広告の絵は `click GUIAdImage OnClick` で開く
    public static class NativeSceneBuilder
    {
        public static void Build()
        {
            var canvas = SceneKit.Create("Canvas").transform;
            SceneKit.Add<NativeScene>("NativeScene", null, new
            {
                GOAdTitle = SceneKit.Add<TextMesh>("GOAdTitle"),
                GOAdDescription = SceneKit.Add<TextMesh>("GOAdDescription"),
                GOAdSponcered = SceneKit.Add<TextMesh>("GOAdSponcered"),
                GOAdImage = AdScenes.Board("GOAdImage"),
                GUIAdTitle = SceneKit.Text("GUIAdTitle", canvas),
                GUIAdDescription = SceneKit.Text("GUIAdDescription", canvas),
                GUIAdSponcered = SceneKit.Text("GUIAdSponcered", canvas),
                GUIAdImage = SceneKit.Add<RawImage>("GUIAdImage", canvas),
            });
        }
    }

    // 横長のネイティブ広告: 一つ目を 3D の文字と板に、二つ目を UI に
    public static class NativeWideSceneBuilder
    {
        public static void Build()
        {
            var canvas = SceneKit.Create("Canvas").transform;
            SceneKit.Add<NativeWideScene>("NativeWideScene", null, new
            {
                AdTitle1 = SceneKit.Add<TextMesh>("AdTitle1"),
                AdDescription1 = SceneKit.Add<TextMesh>("AdDescription1"),
                AdSponcered1 = SceneKit.Add<TextMesh>("AdSponcered1"),
                AdImage1 = AdScenes.Board("AdImage1"),
                AdTitle2 = SceneKit.Text("AdTitle2", canvas),
                AdDescription2 = SceneKit.Text("AdDescription2", canvas),
                AdSponcered2 = SceneKit.Text("AdSponcered2", canvas),
                AdImage2 = SceneKit.Add<RawImage>("AdImage2", canvas),
            });
        }
    }

    public static class AdScenes
    {
        // 広告の絵を貼る 3D の板
        public static GameObject Board(string name)
        {
            var board = SceneKit.Create(name);
            board.AddComponent<Renderer>().material = new Material { name = name };
            return board;
        }
    }
}
