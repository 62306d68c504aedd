// Stand-in for the ad plugin (banner, interstitial, rewarded video): no ad is ever shown.
// It records what the game asked for; a rewarded video always reports not shown.
using System;
using System.Collections;
using System.Collections.Generic;

public class AdResult
{
	public bool IsSuccess;

	public string GetAdResultMessage(int _reward)
	{
		return IsSuccess ? "보상: ★" + _reward : "광고를 불러오지 못했습니다.";
	}
}

public class AdsService
{
	public BannerAd BannerAd = new BannerAd();
	public InterstitialAd InterstitialAd = new InterstitialAd();
	public RewardAd RewardAd = new RewardAd();
}

public class BannerAd
{
	public bool Enabled;

	public void SetEnable(bool _enable) { Enabled = _enable; }
}

public class InterstitialAd
{
	public List<string> Requests = new List<string>();

	public IEnumerator ProcessShow(string _placement, Action<AdResult> _complete)
	{
		Requests.Add(_placement);
		yield return null;
		if (_complete != null) _complete(new AdResult());
	}
}

public class RewardAd
{
	public List<string> Requests = new List<string>();

	public IEnumerator ProcessShow(Action<AdResult> _complete, string _placement)
	{
		Requests.Add(_placement);
		yield return null;
		if (_complete != null) _complete(new AdResult());
	}
}
