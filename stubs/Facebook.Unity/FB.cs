// Facebook SDK (Facebook.Unity) の代役: Init はすぐに呼び返し、遅延ディープリンクは無い (空の結果で呼び返す)。
namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate<T>(T result);

    public interface IAppLinkResult
    {
        string Url { get; }
    }

    public sealed class FB
    {
        public static bool IsInitialized { get; private set; }
        public static bool Activated { get; private set; }

        public static void Init(InitDelegate onInitComplete = null)
        {
            IsInitialized = true;
            if (onInitComplete != null)
            {
                onInitComplete();
            }
        }

        /// <summary>
        /// Only sets a flag here; the real call logs an app activation event.
        /// </summary>
        public static void ActivateApp()
        {
            Activated = true;
        }

        public sealed class Mobile
        {
            public static void FetchDeferredAppLinkData(FacebookDelegate<IAppLinkResult> callback = null)
            {
                if (callback != null)
                {
                    callback(new AppLinkResult());
                }
            }
        }

        private class AppLinkResult : IAppLinkResult
        {
            public string Url { get { return string.Empty; } }
        }
    }
}
