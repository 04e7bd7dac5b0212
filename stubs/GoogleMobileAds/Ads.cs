// Stand-in for the Google Mobile Ads plug-in: the ad service is not rebuilt, so a banner shows no ad
// and says so through Debug.Log. Compiled with the app, beside its GoogleMobileAds sources.
using UnityEngine;

namespace GoogleMobileAds.Api
{
	public class AdSize
	{
		public static readonly AdSize SmartBanner = new AdSize();
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build()
			{
				return new AdRequest();
			}
		}
	}

	public class BannerView
	{
		string strAdUnitId;
		AdPosition _Position;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position)
		{
			strAdUnitId = adUnitId;
			_Position = position;
		}

		public void LoadAd(AdRequest request)
		{
			Debug.Log("Ad banner " + strAdUnitId + " (" + _Position + "): no ad service here, no ad shown");
		}
	}
}
