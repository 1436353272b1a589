/*
 * Gives the current UTC time as whole seconds since the Unix epoch.
 */
using System;

namespace Client.Framework.Core
{
    public class Utility
    {
        public static long GetUnixTime()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }
    }
}
