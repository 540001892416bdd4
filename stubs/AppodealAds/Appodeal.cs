// Stand-in for the Appodeal ad service: ads of initialized types are loaded at once, a shown ad is printed, and the
// next ad of that type loads 5 seconds of game time later; a rewarded video calls its listener (shown, finished, closed).
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Api
{
	public static class Appodeal
	{
		public const int INTERSTITIAL = 3;
		public const int REWARDED_VIDEO = 128;
		const float ReloadDelay = 5f;

		// Game time at which the next ad of each type is loaded; never until initialize. Plain initialized statics
		// only (the non-default values keep a type initializer), so tests reset them by re-running it.
		static float interstitialAt = float.PositiveInfinity, rewardedAt = float.PositiveInfinity;
		static IRewardedVideoAdListener rewardedListener = null;

		public static void disableLocationPermissionCheck() { }

		public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

		public static void initialize(string appKey, int adTypes)
		{
			if (Has(adTypes, INTERSTITIAL)) interstitialAt = Time.time;
			if (Has(adTypes, REWARDED_VIDEO)) rewardedAt = Time.time;
		}

		public static bool isLoaded(int adTypes)
		{
			return (Has(adTypes, INTERSTITIAL) && Ready(INTERSTITIAL)) || (Has(adTypes, REWARDED_VIDEO) && Ready(REWARDED_VIDEO));
		}

		public static bool show(int adTypes)
		{
			if (Has(adTypes, INTERSTITIAL) && Ready(INTERSTITIAL)) {
				Console.WriteLine("Appodeal: showing interstitial");
				interstitialAt = Time.time + ReloadDelay;
				return true;
			}
			if (Has(adTypes, REWARDED_VIDEO) && Ready(REWARDED_VIDEO)) {
				Console.WriteLine("Appodeal: showing rewarded video");
				rewardedAt = Time.time + ReloadDelay;
				if (rewardedListener != null) {
					rewardedListener.onRewardedVideoShown();
					rewardedListener.onRewardedVideoFinished(1, "reward");
					rewardedListener.onRewardedVideoClosed();
				}
				return true;
			}
			return false;
		}

		static bool Has(int adTypes, int type) { return (adTypes & type) == type; }

		static bool Ready(int type) { return Time.time >= (type == INTERSTITIAL ? interstitialAt : rewardedAt); }
	}
}
