// Stand-in for Google Mobile Ads' rewarded video (SDK not in the repository): there is no ad network. Stand-in
// only: RewardBasedVideoAd.StandInFill, set by a run or a test, is the reward (Type, Amount) of an ad that fills
// every request; null (the default) means no fill.
//   LoadAd answers on a later frame (a hidden "AdLoadAnswer" object's Update): with StandInFill set then, an ad
//     with a copy of that reward is loaded, IsLoaded() answers true and OnAdLoaded is raised; otherwise
//     OnAdFailedToLoad ("No fill") is raised and IsLoaded() stays as it was (false unless an ad was loaded before).
//   Show with an ad loaded: IsLoaded() is false from then on, and on the next frame (a hidden "AdShowAnswer"
//     object's Update) OnAdOpening, OnAdStarted, OnAdRewarded (a Reward with the loaded ad's Type and Amount)
//     and OnAdClosed are raised, in that order, as the SDK does. Show with none loaded does nothing.
//     OnAdLeavingApplication is never raised (no ad is clicked).
//   StandInReset(): drops every event's subscribers and the loaded ad and sets StandInFill back to null (for
//     tests: the singleton outlives a test).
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

		/// <summary>Stand-in only: the reward of an ad that fills each request; null: no ad ever loads.</summary>
		public static Reward StandInFill;

		/// <summary>The reward of the ad loaded and not yet shown; null when none is.</summary>
		Reward loaded;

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
			answer.AddComponent<AdAnswer>().answer = AnswerLoad;
		}

		public bool IsLoaded()
		{
			return loaded != null;
		}

		public void Show()
		{
			if (loaded == null)
				return;
			Reward reward = loaded;
			loaded = null;
			GameObject answer = new GameObject("AdShowAnswer");
			UnityEngine.Object.DontDestroyOnLoad(answer);
			answer.AddComponent<AdAnswer>().answer = () =>
			{
				if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
				if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
				if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = reward.Type, Amount = reward.Amount });
				if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
			};
		}

		/// <summary>Stand-in only: drops the subscribers of every event and the loaded ad, and turns StandInFill off.</summary>
		public static void StandInReset()
		{
			StandInFill = null;
			instance.loaded = null;
			instance.OnAdLoaded = null;
			instance.OnAdFailedToLoad = null;
			instance.OnAdOpening = null;
			instance.OnAdStarted = null;
			instance.OnAdRewarded = null;
			instance.OnAdClosed = null;
			instance.OnAdLeavingApplication = null;
		}

		void AnswerLoad()
		{
			Reward fill = StandInFill;
			if (fill != null)
			{
				loaded = new Reward { Type = fill.Type, Amount = fill.Amount };
				if (OnAdLoaded != null)
					OnAdLoaded(this, EventArgs.Empty);
			}
			else if (OnAdFailedToLoad != null)
				OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
		}
	}

	/// <summary>Delivers a load's or a show's answer on the frame after the call, then goes away.</summary>
	class AdAnswer : MonoBehaviour
	{
		internal Action answer;

		void Update()
		{
			Destroy(gameObject);
			answer();
		}
	}
}
