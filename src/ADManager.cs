/*
 * Runs rewarded video and interstitial ads through Chartboost, with Unity Ads as a fallback for
 * rewarded video. init initializes Unity Ads, subscribes the Chartboost handlers and requests
 * Chartboost caching. The show methods cover the scene with a mask and loading animation, then
 * show a cached Chartboost ad or only request caching. If a rewarded video fails to load while
 * bShowingVideoAd is set, a coroutine waits for Unity Ads instead. Both ad paths grant the reward
 * through earnGems, and the overlay is hidden by a shouldDisplay callback, right after a Unity
 * show, or by a 5-second timer.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using ChartboostSDK;

public class ADManager : Singleton<ADManager> {
    /// <summary>
    /// Used both as the delay of the timer that hides the mask and loading animation after a show
    /// request, and as the longest time processShowUnityAD waits for Unity Ads to become ready.
    /// </summary>
    private const float AUTO_HIDE_LOADING_DURATION = 5.0f; // 5 seconds

    // game id for unity ad
    private const string UNITY_ID_ANDROID = "YOUR_UNITY_ADS_ANDROID_GAME_ID";
    private const string UNITY_ID_IOS = "YOUR_UNITY_ADS_IOS_GAME_ID";

	/// <summary>
	/// Makes init run its setup once; calling listenEvents a second time would add every handler
	/// again, so each Chartboost event would run its handler twice.
	/// </summary>
	public bool bInitialized = false;
    /// <summary>
    /// Set by showVideoAD and cleared by shouldDisplayRewardedVideo or by the load-failure
    /// fallback, so only a failure that follows a user's request opens a Unity ad.
    /// </summary>
    private bool bShowingVideoAd = false;

    /// <summary>
    /// When Advertisement.isSupported is false, Unity Ads is never initialized, so a later fallback
    /// only waits out its timeout and logs a warning; the false argument turns test mode off.
    /// </summary>
    public void init() {
        if (!bInitialized) {
            if (Advertisement.isSupported) {
                Advertisement.Initialize(UNITY_ID_ANDROID, false);
            }
            listenEvents();

            // cache ads immediately
            Chartboost.cacheInterstitial(CBLocation.Default);
            Chartboost.cacheRewardedVideo(CBLocation.Default);
            Chartboost.cacheInPlay(CBLocation.Default);

            bInitialized = true;
        }
    }

    /// <summary>
    /// Grants a fixed 3 gems, plays the flying-gem animation only when a game scene exists,
    /// decrements remainRewardVideo and saves; with no GameData.instance nothing is granted or
    /// decremented and only a warning is logged.
    /// </summary>
    private void earnGems() {
        if (GameData.instance != null) {
			int gemAmount = 3;
			GameData.instance.increaseGem (gemAmount);
			if (GameScene.instance != null) {
				GameScene.instance.playFlyingGemAnimation (gemAmount);
			}

			GameData.instance.remainRewardVideo--;
			GameData.save ();

			// show saving mask
			GameManager.Instance.getCurrScene().showSavingMask(true);

        } else {
            Utils.logWarning("There is no game data!");
        }
    }
			
#region unity ad
    /// <summary>
    /// Result callback for Unity Ads shows: only Finished pays out through earnGems; Skipped shows
    /// an alert, and Failed shows an alert and plays the error sound.
    /// </summary>
    private void HandleShowResult (ShowResult result) {
        switch (result) {
        case ShowResult.Finished:
            Utils.log("The ad was successfully shown.");

            earnGems();

            break;
        case ShowResult.Skipped:
            Utils.log ("The ad was skipped before reaching the end.");

            alert ("S_ALERT_SKIP_REWARD_VIDEO");

            break;
        case ShowResult.Failed:
            Utils.logError ("The ad failed to be shown.");

            // show alert: cannot show video
            alert ("S_ALERT_INTERNAL_ERROR_SHORT");
            SoundManager.playError ();

            break;
        }
    }

    /// <summary>
    /// Passes the key string to the current scene's alert without changing it.
    /// </summary>
    private void alert(string key) {
        GameManager.Instance.getCurrScene().alert(key);
    }
#endregion

#region static ad
    /// <summary>
    /// Requests an interstitial in advance, so that a later showStaticAD finds one already cached.
    /// </summary>
    public void cacheStaticAD() {
        Chartboost.cacheInterstitial(CBLocation.Default);
    }

    /// <summary>
    /// Does nothing without a game scene. The two timers run independently: with the default delay
    /// of 1, the ad is shown or requested at 1 s and the overlay is hidden at 5 s, so with nothing
    /// cached the user sees loading for 5 s and no ad.
    /// </summary>
    public void showStaticAD(float delay = 1.0f) {
        if (GameScene.instance != null) {
            GameScene.instance.showMask();
            GameScene.instance.showLoadingAnim(1.0f, true);

            // delay to show ad
            Utils.delayProcess(delay, delegate() {
                showChartboostStaticAD();
            });

            // auto hide loading anim and mask
            Utils.delayProcess(AUTO_HIDE_LOADING_DURATION, delegate() {
                GameScene.instance.hideMask();
                GameScene.instance.hideLoadingAnim();
            });
        }
    }
#endregion

#region video ad
    /// <summary>
    /// Requests a rewarded video in advance, so that showVideoAD can show it at once.
    /// </summary>
    public void cacheVideoAD() {
        Chartboost.cacheRewardedVideo(CBLocation.Default);
    }

    /// <summary>
    /// The flag is set before the request, so didFailToLoadRewardedVideo can tell that a user is
    /// waiting. Unlike showStaticAD, the Chartboost request is made at once, with no delay.
    /// </summary>
    public void showVideoAD() {
        if (GameScene.instance != null) {
            bShowingVideoAd = true;

            GameScene.instance.showMask();
            GameScene.instance.showLoadingAnim(1.0f, true);

            // If nothing is cached, this only requests caching; a failed load then triggers the
            // Unity fallback, while a successful cache shows nothing and leaves the flag set.
            showChartboostVideo();

            // auto hide loading anim and mask
            Utils.delayProcess(AUTO_HIDE_LOADING_DURATION, delegate() {
                GameScene.instance.hideMask();
                GameScene.instance.hideLoadingAnim();
            });
        }
    }
#endregion

#region private static ad functions(unity ad)
    /// <summary>
    /// Starts the fallback only while a game scene exists, because the coroutine's result handling
    /// uses that scene.
    /// </summary>
    private void showUnityAD() {
        if (GameScene.instance != null) {
            StartCoroutine(processShowUnityAD());
        }
    }

    /// <summary>
    /// Time.realtimeSinceStartup is used, so the wait is not affected by Time.timeScale. The
    /// readiness check after the loop is needed because the loop also ends on timeout; in that case
    /// only a warning is logged.
    /// </summary>
    private IEnumerator processShowUnityAD() {
        string zoneId = null;   // null => (default) whole video playback
        // Polls once per frame until the default placement is ready, for at most the auto hide duration.
        float waitEnd = Time.realtimeSinceStartup + AUTO_HIDE_LOADING_DURATION;
        while (!Advertisement.IsReady(zoneId) && Time.realtimeSinceStartup < waitEnd) {
            yield return null;
        }

        if (Advertisement.IsReady(zoneId)) {
            var options = new ShowOptions {
                resultCallback = HandleShowResult
            };
            // The result arrives later through HandleShowResult, so the overlay is hidden right
            // after the show request rather than after the ad ends.
            Advertisement.Show(zoneId, options);

            if (GameScene.instance != null) {
                GameScene.instance.hideMask();
                GameScene.instance.hideLoadingAnim();
            }
        } else {
            Utils.logWarning("Unity advertisement is not ready.");
        }
    }
#endregion

#region private static ad functions(chartboost)
    /// <summary>
    /// With no cached interstitial this call shows nothing and only starts caching, so a later call
    /// can show the ad.
    /// </summary>
    private void showChartboostStaticAD() {
        if (Chartboost.hasInterstitial (CBLocation.Default)) {
            Chartboost.showInterstitial (CBLocation.Default);
        } else {
            Chartboost.cacheInterstitial (CBLocation.Default);
        }
    }

    /// <summary>
    /// Same show-or-cache rule as for interstitials; when caching fails, didFailToLoadRewardedVideo
    /// can switch to Unity Ads.
    /// </summary>
    private void showChartboostVideo() {
        if (GameScene.instance != null) {
            if (Chartboost.hasRewardedVideo(CBLocation.Default)) {
                Chartboost.showRewardedVideo (CBLocation.Default);
            } else {
                Chartboost.cacheRewardedVideo (CBLocation.Default);
            }
        }
    }
#endregion
		
#region register ad listener
    /// <summary>
    /// Subscribes 18 handlers; every call adds another subscription, so it is called once from
    /// init.
    /// </summary>
    public void listenEvents() {
        Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial += didDismissInterstitial;
        Chartboost.didCloseInterstitial += didCloseInterstitial;
        Chartboost.didClickInterstitial += didClickInterstitial;
        Chartboost.didCacheInterstitial += didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial += shouldDisplayInterstitial;
        Chartboost.didFailToRecordClick += didFailToRecordClick;
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo += shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didCacheInPlay += didCacheInPlay;
        Chartboost.didFailToLoadInPlay += didFailToLoadInPlay;
        Chartboost.didPauseClickForConfirmation += didPauseClickForConfirmation;
        Chartboost.willDisplayVideo += willDisplayVideo;
    }

    /// <summary>
    /// Removes the same 18 handlers. bInitialized stays true afterwards, so init will not subscribe
    /// them again; only a direct listenEvents call will.
    /// </summary>
    public void unlistenEvents() {
        Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
        Chartboost.didDismissInterstitial -= didDismissInterstitial;
        Chartboost.didCloseInterstitial -= didCloseInterstitial;
        Chartboost.didClickInterstitial -= didClickInterstitial;
        Chartboost.didCacheInterstitial -= didCacheInterstitial;
        Chartboost.shouldDisplayInterstitial -= shouldDisplayInterstitial;
        Chartboost.didFailToRecordClick -= didFailToRecordClick;
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        Chartboost.shouldDisplayRewardedVideo -= shouldDisplayRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didCacheInPlay -= didCacheInPlay;
        Chartboost.didFailToLoadInPlay -= didFailToLoadInPlay;
        Chartboost.didPauseClickForConfirmation -= didPauseClickForConfirmation;
        Chartboost.willDisplayVideo -= willDisplayVideo;
    }
#endregion

#region ad listener functions
    // ad listener functions
    void didFailToLoadInterstitial(CBLocation location, CBImpressionError error) {
        // Most handlers below only log the event with its location.
        string message = String.Format("########################## didFailToLoadInterstitial: {0} at location {1}", error, location);
        Utils.log(message);
    }

    void didDismissInterstitial(CBLocation location) {
        Utils.log("########################## didDismissInterstitial: " + location);
    }

    void didCloseInterstitial(CBLocation location) {
        Utils.log("########################## didCloseInterstitial: " + location);
    }

    void didClickInterstitial(CBLocation location) {
        Utils.log("########################## didClickInterstitial: " + location);
    }

    void didCacheInterstitial(CBLocation location) {
        Utils.log("########################## didCacheInterstitial: " + location);
    }

    bool shouldDisplayInterstitial(CBLocation location) {
        // call before showing any ad fullscreen. When using Chartboost Unity Wrapper, if the return value is false then ad will not be shown. If true then ad is shown.
        // You can use this to pause your app and switch to a different mode right before being shown.
        // Return "true" in here to be able to show ads.
        Utils.log ("########################## shouldDisplayInterstitial: " + location);

        // Hiding the overlay here, just before Chartboost displays the interstitial, removes the
        // loading animation before the 5-second timer does.
        if (GameScene.instance != null) {
            GameScene.instance.hideMask();
            GameScene.instance.hideLoadingAnim();
        }

        return true;
    }

    void didFailToRecordClick(CBLocation location, CBClickError error) {
        Utils.log(String.Format("########################## didFailToRecordClick: {0} at location: {1}", error, location));
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error) {
        Utils.log(String.Format("########################## didFailToLoadRewardedVideo: {0} at location {1}", error, location));

        // load from unity ad in the case that could not load ad from chartboost
        if (GameScene.instance != null && bShowingVideoAd) {
            bShowingVideoAd = false;

            showUnityAD();
        }
    }

    void didDismissRewardedVideo(CBLocation location) {
        Utils.log("########################## didDismissRewardedVideo: " + location);
    }

    void didCloseRewardedVideo(CBLocation location) {
        Utils.log("########################## didCloseRewardedVideo: " + location);
    }

    void didClickRewardedVideo(CBLocation location) {
        Utils.log("########################## didClickRewardedVideo: " + location);
    }

    void didCacheRewardedVideo(CBLocation location) {
        Utils.log("########################## didCacheRewardedVideo: " + location);
    }

    bool shouldDisplayRewardedVideo(CBLocation location) 
    {
        // call before showing any ad fullscreen. When using Chartboost Unity Wrapper, if the return value is false then ad will not be shown. If true then ad is shown.
        // You can use this to pause your app and switch to a different mode right before being shown.
        // Return "true" in here to be able to show ads.
        Utils.log ("########################## shouldDisplayRewardedVideo: " + location);

        // Clearing the flag here means a later load failure, such as a failed recache, cannot open
        // a Unity ad while this video is already being displayed.
        bShowingVideoAd = false;

        if (GameScene.instance != null) {
            GameScene.instance.hideMask();
            GameScene.instance.hideLoadingAnim();
        }

        return true;
    }

    void didCompleteRewardedVideo(CBLocation location, int reward) {
        Utils.log (String.Format("########################## didCompleteRewardedVideo: reward {0} at location {1}", reward, location));

        // The reward value from Chartboost is only logged; the amount granted is always the fixed
        // amount set in earnGems.
        earnGems();
    }

    void didCacheInPlay(CBLocation location) {
        Utils.log("########################## didCacheInPlay called: " + location);
    }

    void didFailToLoadInPlay(CBLocation location, CBImpressionError error) {
        Utils.log (String.Format("########################## didFailToLoadInPlay: {0} at location: {1}", error, location));
    }

    void didPauseClickForConfirmation() {
        Utils.log("########################## didPauseClickForConfirmation called");
    }

    void willDisplayVideo(CBLocation location) {
        Utils.log("########################## willDisplayVideo: " + location);
    }
#endregion
}
