/*
 * An AdPlugin subclass that only declares fields and overrides nothing, so IsReady returns false
 * and Show does nothing.
 */
using UnityEngine;

namespace Client.Framework.Ad
{
    public class AdStirPlugin : AdPlugin
    {
        public bool rewardable { get; private set; }

        private bool loaded;
        public bool playingMovie = false;

        private bool was_paused = false;

        private const string media = "YOUR_ADSTIR_MEDIA_ID";
        private const int spot = 1;
    }
}
