using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines an interface for interacting with interstitials. Consumers of this
    // API should call these methods and not reference the underlying UnityAndroid
    // or UnityiOS classes, which are platform-specific implementations.
    internal interface IGoogleMobileAdsInterstitialClient
    {
        // Creates the interstitial ad.
        void CreateInterstitialAd(string adUnitId);

        // Loads the interstitial ad.
        void LoadAd(AdRequest request);

        // Returns if the interstitial ad has successfully loaded.
        bool IsLoaded();

        // Shows the interstitial ad.
        void ShowInterstitial();

        // Destroys the interstitial ad.
        void DestroyInterstitial();
    }
}
