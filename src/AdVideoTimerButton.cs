/*
 * Shows a rewarded-video button that is locked for a cooldown after each successful video, with a
 * countdown on its label while locked. ShowMovie asks AdVideoManager to play a video; on success
 * it saves the current Unix time as the lock time through PlayerPrefsEx. Start and
 * OnApplicationPause reload that time. Each frame, Update calls DispCheck, which compares the
 * elapsed time with AdVideoManager.baseInterval, then either shows the countdown and hides the
 * button or shows the button again.
 */
using Client.Framework.Ad;
using Client.Framework.Core;
using Client.Framework.Localization;
using System;
using UnityEngine;
using UnityEngine.UI;
using Client.Framework.Behaviours.UI;

public class AdVideoTimerButton : MonoBehaviour
{
    private enum SaveKey
    {
        AdVideoLockedTime
    }

    public bool hide = false;

    [SerializeField]
    private ButtonInteractObserver movieButton;

    [SerializeField]
    private Text buttonText;

    [SerializeField]
    private string enableTextKey = "STAGE_SELECT_FOOTER1";
    
    [SerializeField]
    private string unenableTextKey = "STAGE_SELECT_FOOTER1_UNENABLE";

    [HideInInspector]
    public Func<bool> onShowableFunction = () => true;
    
    /// <summary>
    /// Last whole Unix second that DispCheck handled, so the per-frame Update does real work at
    /// most once per second.
    /// </summary>
    private int checkTime = 0;

    /// <summary>
    /// Unix seconds of the last successful video; 0 when nothing is stored, which makes the lock
    /// long expired.
    /// </summary>
    private int lockedTime = 0;

    void Start()
    {
        Initialze();
    }

	/// <summary>
	/// Runs on both pause and resume, so a lock saved while the app was away is picked up.
	/// </summary>
	void OnApplicationPause (bool pauseStatus)
	{
        Initialze();
	}

    private void Update()
    {
        DispCheck();
    }

    public void ShowMovie(Action<bool> onFinished)
    {
        GameSingleton<AdVideoManager>.Instance.Show(result =>
        {
            if (result)
            {
                // Only a successful video starts the cooldown, so after a failed one the button
                // stays available.
                lockedTime = (int) Utility.GetUnixTime();
                PlayerPrefsEx.SetInt(SaveKey.AdVideoLockedTime.ToString(), lockedTime, true);
            }
            onFinished(result);
        });
    }

    public void SetActive(bool active)
    {
        movieButton.SetActive(active);
        if (active)
        {
            // Disabling keeps the current text, which DispCheck then replaces with the countdown.
            buttonText.text = GameSingleton<LocalizeManager>.Instance.GetText(enableTextKey);
        }
    }

    private void Initialze()
    {
        lockedTime = PlayerPrefsEx.GetInt(SaveKey.AdVideoLockedTime.ToString(), 0);
    }

    private void DispCheck()
    {
        var time = (int) Utility.GetUnixTime();
        if (checkTime == time)
        {
            return;
        }
        checkTime = time;

		var interval = GameSingleton<AdVideoManager>.Instance.baseInterval;
        // Remaining seconds of the lock. Example: interval 300, locked at 1000, now 1130 gives 300
        // - 130 = 170, shown as 2 minutes 50 seconds; diff is still 0 in the exact second the lock
        // runs out.
        var diff = interval - (time - lockedTime);
        if( diff >= 0 )
        {
            var m = diff / 60;
            var s = diff % 60;
            buttonText.text = GameSingleton<LocalizeManager>.Instance.GetText(unenableTextKey, m, s);
            if (movieButton.IsActive())//見えてた場合は消してあげて
            {
                movieButton.SetActive(false);
            }
            return;
        }

        //　アクティブじゃない場合はアクティブに！
        if (!movieButton.IsActive())
        {
            SetActive(true);
        }
    }
}
