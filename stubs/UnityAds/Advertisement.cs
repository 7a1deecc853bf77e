// Stand-in for Unity Ads (namespace UnityEngine.Advertisements): a plain ad network with no server.
// After Initialize an ad is ready; a shown ad reports Finished on the next frame.
using System;
using System.Collections;

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		static bool bInitialized;

		public static bool isSupported => true;

		public static void Initialize(string appId, bool testMode = false) { bInitialized = true; }

		public static bool IsReady(string zoneId = null) => bInitialized;

		public static void Show(string zoneId = null, ShowOptions options = null)
		{
			AdvertisementRunner.nextFrame(delegate {
				options?.resultCallback?.Invoke(bInitialized ? ShowResult.Finished : ShowResult.Failed);
			});
		}
	}

	// Hidden helper object that reports the result on a later frame.
	class AdvertisementRunner : MonoBehaviour
	{
		static AdvertisementRunner runner;

		public static void nextFrame(Action action)
		{
			if (runner == null)
			{
				GameObject go = new GameObject("UnityAds");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<AdvertisementRunner>();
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
