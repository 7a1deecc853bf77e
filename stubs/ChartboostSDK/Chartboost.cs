// Stand-in for the Chartboost Unity SDK (namespace ChartboostSDK): a plain ad network with no server.
// A cached ad is there at once; a shown ad is "watched to the end" on the next frame.
using System;
using System.Collections;
using UnityEngine;

namespace ChartboostSDK
{
	public class CBLocation
	{
		public static readonly CBLocation Default = new CBLocation("Default");

		readonly string name;
		CBLocation(string name) { this.name = name; }
		public override string ToString() => name;
	}

	public enum CBImpressionError { Internal, InternetUnavailable, NetworkFailure, NoAdFound, InvalidLocation, VideoUnAvailable }

	public enum CBClickError { UriInvalid, UriUnrecognized, Internal }

	public static class Chartboost
	{
		public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial, didFailToLoadRewardedVideo, didFailToLoadInPlay;
		public static event Action<CBLocation, CBClickError> didFailToRecordClick;
		public static event Action<CBLocation> didDismissInterstitial, didCloseInterstitial, didClickInterstitial, didCacheInterstitial;
		public static event Action<CBLocation> didDismissRewardedVideo, didCloseRewardedVideo, didClickRewardedVideo, didCacheRewardedVideo;
		public static event Action<CBLocation> didCacheInPlay, willDisplayVideo;
		public static event Func<CBLocation, bool> shouldDisplayInterstitial, shouldDisplayRewardedVideo;
		public static event Action<CBLocation, int> didCompleteRewardedVideo;
		public static event Action didPauseClickForConfirmation;

		static bool bInterstitial, bRewardedVideo;

		// For StandIn.Reset: a new run starts with no listeners (the game's ADManager adds its own once).
		internal static void Reset()
		{
			didFailToLoadInterstitial = didFailToLoadRewardedVideo = didFailToLoadInPlay = null;
			didFailToRecordClick = null;
			didDismissInterstitial = didCloseInterstitial = didClickInterstitial = didCacheInterstitial = null;
			didDismissRewardedVideo = didCloseRewardedVideo = didClickRewardedVideo = didCacheRewardedVideo = null;
			didCacheInPlay = willDisplayVideo = null;
			shouldDisplayInterstitial = shouldDisplayRewardedVideo = null;
			didCompleteRewardedVideo = null;
			didPauseClickForConfirmation = null;
			bInterstitial = bRewardedVideo = false;
		}

		/// <summary>
		/// Caching succeeds at once and never raises didFailToLoadInterstitial, unlike the real
		/// SDK, which fetches ads over the network and can fail.
		/// </summary>
		public static void cacheInterstitial(CBLocation location) { bInterstitial = true; didCacheInterstitial?.Invoke(location); }
		public static void cacheRewardedVideo(CBLocation location) { bRewardedVideo = true; didCacheRewardedVideo?.Invoke(location); }
		public static void cacheInPlay(CBLocation location) { didCacheInPlay?.Invoke(location); }
		/// <summary>
		/// The location is ignored here, and one flag per ad type serves every location, while the
		/// real SDK tracks cached ads per location.
		/// </summary>
		public static bool hasInterstitial(CBLocation location) => bInterstitial;
		public static bool hasRewardedVideo(CBLocation location) => bRewardedVideo;

		public static void showInterstitial(CBLocation location)
		{
			if (!bInterstitial || (shouldDisplayInterstitial != null && !shouldDisplayInterstitial(location)))
				return;
			bInterstitial = false;
			ChartboostRunner.nextFrame(delegate {
				didCloseInterstitial?.Invoke(location);
				didDismissInterstitial?.Invoke(location);
				cacheInterstitial(location);   // the SDK caches the next ad by itself
			});
		}

		public static void showRewardedVideo(CBLocation location)
		{
			if (!bRewardedVideo || (shouldDisplayRewardedVideo != null && !shouldDisplayRewardedVideo(location)))
				return;
			bRewardedVideo = false;
			willDisplayVideo?.Invoke(location);
			ChartboostRunner.nextFrame(delegate {
				// The reward is always 1 in this stub, unlike the real SDK, which passes the
				// amount set for the location on the Chartboost dashboard.
				didCompleteRewardedVideo?.Invoke(location, 1);
				didCloseRewardedVideo?.Invoke(location);
				didDismissRewardedVideo?.Invoke(location);
				cacheRewardedVideo(location);
			});
		}
	}

	// Hidden helper object that runs the "ad finished" callbacks on a later frame.
	class ChartboostRunner : MonoBehaviour
	{
		static ChartboostRunner runner;

		public static void nextFrame(Action action)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("Chartboost");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<ChartboostRunner>();
			}
			runner.StartCoroutine(run(action));
		}

		static IEnumerator run(Action action)
		{
			yield return null;
			action();
		}
	}
}
