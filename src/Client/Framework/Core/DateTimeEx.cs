namespace Client.Framework.Core
{
    using System;
    using System.Globalization;
    using UnityEngine;

    public class DateTimeEx : GameSingleton<DateTimeEx>
    {
        private const string TimeURL = "https://ntp-a1.nict.go.jp/cgi-bin/json";

        class TimeClass
        {
            public string id = string.Empty;
            public double it;
            public double st;
            public int leap;
            public int next;
            public int step;
        }

        public static CultureInfo cultureInfo = new CultureInfo("ja-JP");

        /// <summary>
        /// サーバーの時刻
        /// </summary>
        private static long serverUnixTime;
        /// <summary>
        /// サーバーとの時刻の差分
        /// </summary>
        private static long diffUnixTime;
        private static readonly DateTime UNIX_EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// デバッグ用の時間
        /// </summary>
        public static long debugUnixTime = 0;

        /// <summary>
		/// デバッグ用時間の設定
		/// </summary>
		/// <param name="targetTime"></param>
        public static void SetDebugDateTime(DateTime targetTime)
        {
            debugUnixTime = ToUnixTime(targetTime);
        }

        /// <summary>
		/// UnixTimeに変換する
		/// </summary>
		/// <returns>The unix time.</returns>
		/// <param name="targetTime">Target time.</param>
        public static long ToUnixTime(DateTime targetTime)
        {
            targetTime = targetTime.ToUniversalTime();
            return (long)(targetTime - UNIX_EPOCH).TotalSeconds;
        }

        /// <summary>
		/// UnixTimeから変換する
		/// </summary>
		/// <returns>From unix time.</returns>
		/// <param name="unixTime">Unix time.</param>
        public static DateTime FromUnixTime(long unixTime)
        {
            return UNIX_EPOCH.AddSeconds(unixTime).ToLocalTime();
        }

        /// <summary>
		/// 現在の日時を返す
		/// </summary>
        public static DateTime Now
        {
            get
            {
                if (debugUnixTime > 0)
                {
                    return FromUnixTime(debugUnixTime);
                }
                if (serverUnixTime == 0)
                {
                    Debug.LogWarning("サーバーに正式な時間を問い合わせる前に時間の取得が行われました");
                }
                return FromUnixTime(ToUnixTime(DateTime.Now) + diffUnixTime);
            }
        }

        /// <summary>
		/// 今日の日付を返す
		/// </summary>
		/// <value>The today.</value>
        public static string Today
        {
            get
            {
                if (serverUnixTime == 0)
                {
                    Debug.LogWarning("サーバーに正式な時間を問い合わせる前に時間の取得が行われました");
                }
                return Now.ToString("yyyy/MM/dd");
            }
        }

        /// <summary>
		/// 現在の曜日を返す
		/// </summary>
		/// <value>The day of week.</value>
        public static DayOfWeek DayOfWeek
        {
            get
            {
                return Now.DayOfWeek;
            }
        }
        /// <summary>
		/// 指定の曜日かどうか調べる
		/// </summary>
		/// <returns><c>true</c>, if day of week was ised, <c>false</c> otherwise.</returns>
		/// <param name="day">Day.</param>
        public static bool IsDayOfWeek(string dayString)
        {
            return IsDayOfWeek((DayOfWeek)Enum.Parse(typeof(DayOfWeek), dayString));
        }
        /// <summary>
		/// 指定の曜日かどうか調べる
		/// </summary>
		/// <returns><c>true</c>, if day of week was ised, <c>false</c> otherwise.</returns>
		/// <param name="day">Day.</param>
        public static bool IsDayOfWeek(DayOfWeek day)
        {
            return DayOfWeek == day;
        }



        /// <summary>
		/// 日付に関する初期化
		/// </summary>
		/// <param name="onCompleted">On completed.</param>
        public void Initialize(Action onCompleted)
        {
            _GetServerTime(() =>
            {
                diffUnixTime = serverUnixTime - _GetUnixTime();
                Debug.Log(string.Format("サーバーとは{0}秒ずれています", diffUnixTime));
                onCompleted();
            });
        }

        /// <summary>
		/// 現在指定の範囲内かどうか調べる
		/// </summary>
		/// <returns><c>true</c>, if open was ised, <c>false</c> otherwise.</returns>
		/// <param name="openAt">Open at.</param>
		/// <param name="closeAt">Close at.</param>
        public bool IsOpen(string openAt, string closeAt)
        {
            var start = DateTime.Parse(openAt);
            var end = DateTime.Parse(closeAt);
            var now = Now;
            if (now < start)
            {
                return false;
            }
            if (end < now)
            {
                return false;
            }
            return true;
        }

        #region unity

        /// <summary>
		/// 時間のサーバーへの問い合わせの再実行
		/// </summary>
		/// <param name="pauseStatus">If set to <c>true</c> pause status.</param>
        void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                _GetServerTime(() =>
                {
                    diffUnixTime = serverUnixTime - _GetUnixTime();
                    Debug.Log(string.Format("サーバーとは{0}秒ずれています", diffUnixTime));
                });
            }
        }

        #endregion
        /// <summary>
		/// 現在日時の文字列を返す
		/// </summary>
		/// <returns>The now string.</returns>

        public static string NowString()
        {
            return Now.ToString(cultureInfo);
        }

        long _GetUnixTime()
        {
            return (long)(DateTime.Now.ToUniversalTime() - UNIX_EPOCH).TotalSeconds;
        }
        /// <summary>
		/// サーバーから時間を取得する
		/// </summary>
		/// <param name="onCompleted">On completed.</param>
        void _GetServerTime(Action onCompleted)
        {
            GameSingleton<Restful>.Instance.GET(TimeURL, www =>
            {
                bool received = false;
                if (string.IsNullOrEmpty(www.error))
                {
                    var clazz = LitJson.JsonMapper.ToObject<TimeClass>(www.text);
                    if (clazz != null)
                    {
                        serverUnixTime = (long)clazz.st;
                        received = true;
                    }
                }
                // 取れなかったときは前回のずれのまま (一度も取れていなければ端末の時刻)
                if (!received || serverUnixTime == 0)
                {
                    serverUnixTime = _GetUnixTime() + diffUnixTime;
                }
                onCompleted();
            });
        }
    }
}
