// DOTween (DG.Tweening) の代役: このゲームは Tween を作らないので、全体の一時停止フラグだけを持つ。
namespace DG.Tweening
{
    public static class DOTween
    {
        public static bool initialized { get; private set; }
        public static bool paused { get; private set; }

        /// <summary>
        /// Returns null here; DOTween.Init returns a settings object.
        /// </summary>
        public static object Init()
        {
            initialized = true;
            return null;
        }

        // 止めた / 続きから動かした Tween の数 (いつも 0)
        public static int PauseAll()
        {
            paused = true;
            return 0;
        }

        public static int PlayAll()
        {
            paused = false;
            return 0;
        }
    }
}
