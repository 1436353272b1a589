/*
 * Keeps the coin count as one device-saved int under the key "Coins"; Add adds value to it, and
 * Coins returns the stored number.
 */
using Client.Framework.Core;

namespace Client.Framework.Server
{
    /// <summary>
    /// コインの所持数。端末内に保存する
    /// </summary>
    public class CoinManager : Singleton<CoinManager>
    {
        private enum SaveKey
        {
            Coins,
        }

        public int Coins
        {
            get { return PlayerPrefsEx.GetInt(SaveKey.Coins.ToString()); }
        }

        // コインはサーバーに登録する API が無いので updateServer は使わない
        public void Add(int value, bool updateServer)
        {
            PlayerPrefsEx.AddInt(SaveKey.Coins.ToString(), value, true);
        }
    }
}
