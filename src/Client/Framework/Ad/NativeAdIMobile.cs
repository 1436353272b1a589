using Client.Framework.Core;
using Client.Framework.Server;
using Client.Game;
using UnityEngine;
using UnityEngine.UI;

namespace Client.Framework.Ad
{
    public class NativeAdIMobile : SceneSingleton<NativeAdIMobile>
    {
        [SerializeField]
        private Text AdTitle;
        [SerializeField]
        private Text AdDescription;
        [SerializeField]
        private Text AdSponcered;
        [SerializeField]
        private RawImage AdImage;

        [SerializeField]
        private string partnerId = "YOUR_IMOBILE_PARTNER_ID";
        [SerializeField]
        private string mediaId = "YOUR_IMOBILE_MEDIA_ID";
        [SerializeField]
        private string spotId = "YOUR_IMOBILE_SPOT_ID";

        [SerializeField]
        private float UpdateInterval = 30f;

        public override void SetActive(bool active)
        {
            if (AdImage)
            {
                AdImage.transform.parent.gameObject.SetActive(active);
            }
        }

        // Use this for initialization
        void Start ()
        {
        }
    }
}
