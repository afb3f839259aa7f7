// A plain stand-in for the ad plug-in, not the plug-in: no ads are fetched or drawn. It prints each
// banner shown or removed and each interstitial shown. loadInterstitial makes one ready at once and
// raises onAdLoaded; no user closes an ad here, so onAdClosed is never raised.
namespace admob
{
    public delegate void AdmobEventHandler(string eventName, string msg);
    public enum AdSize { Banner }
    public enum AdPosition { TOP_RIGHT }

    public static class AdmobEvent
    {
        public const string onAdLoaded = "onAdLoaded";
        public const string onAdClosed = "onAdClosed";
    }

    public class Admob
    {
        static readonly Admob instance = new();
        bool interstitialReady;
        public AdmobEventHandler bannerEventHandler, interstitialEventHandler, rewardedVideoEventHandler, nativeBannerEventHandler;

        public static Admob Instance() => instance;
        public void initAdmob(string bannerId, string interstitialId) { }
        public void showBannerRelative(AdSize size, AdPosition position, int marginY, string name) => Console.WriteLine($"ad: banner {name} shown");
        public void removeBanner(string name) => Console.WriteLine($"ad: banner {name} removed");
        public bool isInterstitialReady() => interstitialReady;

        public void loadInterstitial()
        {
            interstitialReady = true;
            interstitialEventHandler?.Invoke(AdmobEvent.onAdLoaded, "");
        }

        public void showInterstitial()
        {
            if (!interstitialReady) return;
            interstitialReady = false;
            Console.WriteLine("ad: interstitial shown");
        }
    }
}
