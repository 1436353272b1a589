/*
 * Holds the fixed analytics event vocabulary: one category and three actions.
 */
namespace Client.Framework.Analitics
{
    /// <summary>
    /// アナリティクスに送るイベントの名前 (名前をそのまま送る)
    /// </summary>
    public static class AnaliticsConfig
    {
        public enum EventCategory
        {
            Progress,
        }

        public enum EventAction
        {
            Success,
            Failed,
            FirstSuccess,
        }
    }
}
