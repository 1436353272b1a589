/*
 * Lazy per-type singleton component. On first access it takes an instance already in the scene or
 * creates a new GameObject for it, then keeps that object alive across scene loads.
 */
namespace Client.Framework.Core
{
    /// <summary>
    /// シーンをまたいで残るシングルトン。シーンにあればそれを、無ければ作る
    /// </summary>
    public class GameSingleton<T> : SystemBehaviour where T : GameSingleton<T>
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindOrCreate<T>();
                    // DontDestroyOnLoad runs only when the instance is first obtained.
                    DontDestroyOnLoad(instance.gameObject);
                }
                return instance;
            }
        }
    }
}
