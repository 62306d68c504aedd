// Stand-in for the ad plugin (banner, interstitial, rewarded video): no ad is ever shown.
// Every ad, a rewarded video too, reports not shown.
using System;
using System.Collections;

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
	public void SetEnable(bool _enable) { }
}

public class InterstitialAd
{
	public IEnumerator ProcessShow(string _placement, Action<AdResult> _complete)
	{
		yield return null;
		if (_complete != null) _complete(new AdResult());
	}
}

public class RewardAd
{
	public IEnumerator ProcessShow(Action<AdResult> _complete, string _placement)
	{
		yield return null;
		if (_complete != null) _complete(new AdResult());
	}
}
