using Client.Game.Scene;

namespace Host
{
    // 起動シーン: BootScene だけ
    public static class BootSceneBuilder
    {
        public static void Build()
        {
            SceneKit.Add<BootScene>("BootScene");
        }
    }
}
