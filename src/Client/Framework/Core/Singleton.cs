/*
 * Lazy singleton for plain classes, created on first access through Activator with nonPublic true,
 * so T may have a private parameterless constructor.
 */
using System;

namespace Client.Framework.Core
{
    /// <summary>
    /// 最初に使われた時に作るシングルトン
    /// </summary>
    public class Singleton<T> where T : class
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (T)Activator.CreateInstance(typeof(T), true);
                }
                return instance;
            }
        }
    }
}
