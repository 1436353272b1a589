/*
 * Lazy per-type singleton component found in or added to the current scene. Unlike GameSingleton
 * it is not kept across scene loads, so after the old object is destroyed, the next access finds
 * or creates a new one.
 */
namespace Client.Framework.Core
{
    /// <summary>
    /// シーンごとのシングルトン。シーンにあればそれを、無ければ作る
    /// </summary>
    public class SceneSingleton<T> : SystemBehaviour where T : SceneSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindOrCreate<T>();
                }
                return instance;
            }
        }
    }
}
