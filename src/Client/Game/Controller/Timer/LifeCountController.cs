/*
 * Keeps the life count as a device-saved int read with DefaultLife as the fallback; AddLife adds
 * to the current value and saves it, with no bound applied.
 */
using Client.Framework.Core;

namespace Client.Game.Controller.Timer
{
    /// <summary>
    /// ライフの数。初めは DefaultLife で、端末内に保存する
    /// </summary>
    public class LifeCountController : Singleton<LifeCountController>
    {
        private enum SaveKey
        {
            LifeCount,
        }

        private const int DefaultLife = 3;

        public int Life
        {
            get { return PlayerPrefsEx.GetInt(SaveKey.LifeCount.ToString(), DefaultLife); }
        }

        // 負の数で使う
        public void AddLife(int count)
        {
            PlayerPrefsEx.SetInt(SaveKey.LifeCount.ToString(), Life + count, true);
        }
    }
}
