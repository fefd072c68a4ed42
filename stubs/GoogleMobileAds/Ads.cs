// Stand-in for the Mobile Ads plugin and its ad service (not the real thing): it shows no ads. A
// banner writes a line to the console each time it is loaded, shown or hidden.
using System;

namespace GoogleMobileAds.Api
{
    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class AdSize
    {
        /// <summary>
        /// As wide as the screen.
        /// </summary>
        public const int FullWidth = -1;

        public AdSize(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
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
        private readonly string adUnitId;
        private readonly AdSize size;
        private readonly AdPosition position;

        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            this.adUnitId = adUnitId;
            size = adSize;
            this.position = position;
        }

        /// <summary>
        /// A loaded banner is shown.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Report("loaded");
            Show();
        }

        public void Show()
        {
            Report("shown");
        }

        public void Hide()
        {
            Report("hidden");
        }

        private void Report(string state)
        {
            string width = size.Width == AdSize.FullWidth ? "full width" : size.Width.ToString();
            Console.WriteLine("[banner " + adUnitId + "] " + state + " at the " + position.ToString().ToLower() + ", " + width + " x " + size.Height);
        }
    }
}
