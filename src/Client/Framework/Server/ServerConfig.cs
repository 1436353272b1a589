namespace Client.Framework.Server
{
    /// <summary>
    /// ゲームサーバーの設定
    /// </summary>
    public static class ServerConfig
    {
        // サーバーに送る端末の種類 (名前をそのまま送る)
        public enum DeviceType
        {
            android,
        }

        // スケジュール (広告の間隔など) を問い合わせる API の URL
        public const string ScheduleURL = "https://games.example/api/";
    }
}
