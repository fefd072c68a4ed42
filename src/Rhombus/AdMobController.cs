using GoogleMobileAds.Api;

namespace Rhombus
{
    /// <summary>
    /// The banner ad at the bottom of the screen, full width and as high as
    /// GameManager.CalculateBannerHeight gives.
    /// </summary>
    public class AdMobController
    {
        // Placeholder ad unit id, kept here as GPGSIds keeps its placeholder ids.
        private const string AdUnitId = "YOUR_AD_UNIT_ID";

        private readonly BannerView bannerView;

        public AdMobController()
        {
            AdSize size = new AdSize(AdSize.FullWidth, GameManager.Instance.CalculateBannerHeight());
            bannerView = new BannerView(AdUnitId, size, AdPosition.Bottom);
            bannerView.LoadAd(new AdRequest.Builder().Build());
        }

        public void Hide(bool hide)
        {
            if (hide)
            {
                bannerView.Hide();
            }
            else
            {
                bannerView.Show();
            }
        }
    }
}
