/*
 * Holds the player's gem count in two pools, paid gems and free gems, and saves both in
 * PlayerPrefsEx. Gems reports the sum of the two. Set replaces one pool. Add adds to the chosen
 * pool, and when spending it takes from free gems before paid ones. Both go through _Set, which
 * stores both pools and calls onChangeValueFunction with the new total. CompensationCheck asks the
 * server for a pending gem grant, deletes it on the server and only then adds it as free gems.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using Client.Framework.Core;


namespace Client.Framework.Server
{
    /// <summary>
    /// ジェム連携マネージャ
    /// 
    /// Gem => アプリの機能に置いて特殊なレアアイテムを獲得できる為のアイテム。
    /// 　　　ゲーム内課金機能を使えば購入することが可能。
    /// 　　　課金を行わないとマネージャ一があつかう[_gems]は増えない。
    ///  
    /// Freegem => 無料でもらえるようなアイテムの事。
    ///
    /// </summary>
    public class GemManager : GameSingleton <GemManager>
    {
        // 保存用キーをまとめて定義
        private enum SaveKey
        {
            // jemの所持数
            Gems,
            // フリージェムの所持数
            FreeGems,
            // タームを獲得した時間
            Time,
            // ログデータ
            Log,    // 課金処理とかのログ
        }

        // こんぺんんしょんで入ってきた値
        public int compenationValue;

        // 通常課金ジェム所持数
        private int _gems;
        // フリーゲム所持数
        private int _freeGems;

        // bundleid
        string bundleId;

        /// <summary>
        /// The default is an empty lambda, so _Set can always call it; _Set also checks for null in
        /// case a caller clears it.
        /// </summary>
        public System.Action<int> onChangeValueFunction = (int a) => { };

        // 現在保有しているジェムの数
        public int Gems { get { return _gems + _freeGems; } }

        /// <summary>
        /// Set only by Initialize; CompensationCheck refuses to run until it is true.
        /// </summary>
        public bool initialized { get; private set; }

        public void Initialize(string bundleId)
        {
            // A second call is ignored, so counts already in memory are not reloaded from storage.
            if (initialized) return;
            
            this.bundleId = bundleId;

            // A missing key yields 0 for either pool.
            this._gems = PlayerPrefsEx.GetInt(SaveKey.Gems.ToString(), 0);
            this._freeGems = PlayerPrefsEx.GetInt(SaveKey.FreeGems.ToString(), 0);

            this.initialized = true;
        }

        public void Set(int value, bool freeGem, bool updateServer = true)
        {
            // Only the chosen pool is replaced. With free=3 and paid=10, Set(7, true) gives
            // free=7, paid=10, and Set(7, false) gives free=3, paid=7.
            int freeGemsSum = freeGem ? value : this._freeGems;
            int gemsSum = freeGem ? this._gems : value;
            this._Set(gemsSum, freeGemsSum, updateServer);
        }


        /// <summary>
        /// A negative value spends gems and ignores freeGems. A positive value adds to the free
        /// pool by default, or to the paid pool when freeGems is false.
        /// </summary>
        public void Add(int value, bool freeGems = true, bool updateServer = true)
        {
            int gemsSum = this._gems;
            int freeGemsSum = this._freeGems;

            // 結果→ 現在の所持ジェム数から複数の条件のジェムを減算して有効状態にする
            if (value < 0)
            {
                // 結果→ 減算した後のフリージェム数がプラスであれば正常
                if (freeGemsSum + value >= 0)
                {
                    // フリージェムから減算する
                    freeGemsSum += value;
                }
                // 結果→ 減算した後のフリージェム数がマイナスであれば正常でない可能性
                else
                {
                    // 通常ジェムから[指定ジェム数 - フリージェムの所持数]した値の分だけ減算する
                    int rest = -value - freeGemsSum;
                    // Example: free=3, paid=10, value=-5 gives rest=5-3=2, so free becomes 0 and
                    // paid becomes 8. Nothing here stops paid from going below zero.
                    freeGemsSum = 0;
                    gemsSum -= rest;
                }
            }
            else
            {
                // 結果→　指定された残金がフリージェムであれば加算する
                // 結果→　それ以外であれば通常ジェムを加算する
                if (freeGems)
                {
                    // Zero takes this branch as well, and adding 0 changes nothing.
                    freeGemsSum += value;
                }
                else
                {
                    gemsSum += value;
                }
            }


            // ジェムをセットする
            this._Set(gemsSum, freeGemsSum, updateServer);
        }

        /// <summary>
        ///  所持ジェムの更新処理
        /// </summary>
        /// <param name="gemsSum"></param>
        /// <param name="freeGemsSum"></param>
        private void _Set(int gemsSum, int freeGemsSum, bool updateServer)
        {
            // If this runs before Initialize, the stored counts are loaded first with the bundleId
            // already held; the two assignments below then overwrite them.
            Initialize(bundleId);

            // フリージェムの更新
            this._freeGems = freeGemsSum;
            // Each pool is saved under its SaveKey name, so the next Initialize restores both.
            PlayerPrefsEx.SetInt(SaveKey.FreeGems.ToString(), this._freeGems);

            // 通常ジェムの更新
            this._gems = gemsSum;
            PlayerPrefsEx.SetInt(SaveKey.Gems.ToString(), this._gems);


            // Listeners get the combined total, not the pool that changed.
            if(this.onChangeValueFunction != null) 
            {
                // 更新通知を配布する
                this.onChangeValueFunction(this.Gems);
            }
        }

        /// <summary>
        /// ジェム補填チェック
        /// </summary>
        /// <param name="onComplete"></param>
        public void CompensationCheck(System.Action<int> onComplete)
        {
            // Before Initialize, onComplete is never called.
            if (!this.initialized) return;

            Dictionary<string, string> post = new Dictionary<string, string>();

            post["bundleid"] = this.bundleId;
            post["userid"] = UserIdManager.Instance.userId;

            Debug.Log("CompensationCheck => bundleid:" + post["bundleid"] + " / userid:" + post["userid"]);

            string url = string.Format("{0}{1}", "https://games.example/api/", "common/operationgemcheck.php");
            Restful.Instance.POST(url, post, (WWW www) =>
            {
                Debug.Log("CompensationCheck Finish...");

                 // タイムアウトしたら終了
                if (!www.isDone)
                {
                    Debug.Log("GemController Compensation [TimeOut] ");
                    onComplete(0);
                    return;
                }

                // The grant is the integer after the first '=', for example "value=50" gives 50.
                if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text) && www.text.IndexOf("value=") >= 0)
                {
                    // [Receive] value=[GEM]
                    string[] datas = www.text.Split('=');
                    int value = int.Parse(datas[1]);
                    // A value of zero means nothing is pending, and no delete request is sent.
                    if(value != 0) 
                    {
                        Debug.Log("GemController Compensation [Exist] " + value);

                        // サーバ側の登録を削除
                        {
                            string deleteurl = string.Format("{0}{1}", "https://games.example/api/", "common/operationgemdelete.php");
                            // The server record is deleted before the gems are granted. If the
                            // delete fails, nothing is added, and the same grant comes back on the
                            // next check.
                            Restful.Instance.POST(deleteurl, post, (WWW wwwdelete) =>
                            {
                                Debug.Log("GemController Compesation [Delete]");
                                // 消せなければ次の確認でまた受け取るので、ここでは補填しない
                                if (!wwwdelete.isDone || !string.IsNullOrEmpty(wwwdelete.error))
                                {
                                    onComplete(0);
                                    return;
                                }
                                // jemを補填しちゃいます
                                this.compenationValue = value;
                                this.Add(value);
                                onComplete(value);
                            });
                        }
                    }
                    else 
                    {
                        Debug.Log("GemController Compensation [None] " + value);
                        // jemはありませんので何もしません。
                        onComplete(0);
                    }
                }
                else
                {
                    Debug.Log("GemController Compensation [None or Error] ");
                    // jemはありませんので何もしません。
                    onComplete(0);
                }
            });
        }
    }
}
