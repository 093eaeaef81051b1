// Stand-in for Google Mobile Ads' rewarded video (SDK not in the repository): there is no ad
// network, so an ad never loads. Each LoadAd answers on a later frame with OnAdFailedToLoad
// ("No fill"); IsLoaded stays false and Show does nothing.
using System;
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class RewardBasedVideoAd
	{
		static readonly RewardBasedVideoAd instance = new RewardBasedVideoAd();

		public static RewardBasedVideoAd Instance
		{
			get { return instance; }
		}

		public event EventHandler<EventArgs> OnAdLoaded;
		public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdStarted;
		public event EventHandler<Reward> OnAdRewarded;
		public event EventHandler<EventArgs> OnAdClosed;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public void LoadAd(AdRequest request, string adUnitId)
		{
			GameObject answer = new GameObject("AdLoadAnswer");
			UnityEngine.Object.DontDestroyOnLoad(answer);
			answer.AddComponent<AdLoadAnswer>().ad = this;
		}

		public bool IsLoaded()
		{
			return false;
		}

		public void Show()
		{
		}

		internal void FailToLoad()
		{
			if (OnAdFailedToLoad != null)
				OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
		}
	}

	/// <summary>Delivers the failed load on the frame after LoadAd, then goes away.</summary>
	class AdLoadAnswer : MonoBehaviour
	{
		internal RewardBasedVideoAd ad;

		void Update()
		{
			Destroy(gameObject);
			ad.FailToLoad();
		}
	}
}
