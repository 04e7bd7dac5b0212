using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    // Defines an interface for interacting with banners. Consumers of this API
    // should call these methods and not reference the underlying UnityAndroid
    // or UnityiOS classes, which are platform-specific implementations.
    internal interface IGoogleMobileAdsBannerClient
    {
        // Creates the banner view.
        void CreateBannerView(string adUnitId, AdSize adSize, AdPosition position);

        // Loads the ad.
        void LoadAd(AdRequest request);

        // Shows the ad.
        void ShowBannerView();

        // Hides the ad.
        void HideBannerView();

        // Destroys the ad.
        void DestroyBannerView();
    }
}
