// Stand-in for the Google Mobile Ads plugin (GoogleMobileAds.Api, banner part): an ad that never loads,
// never shows and never raises its events, so nothing is ever opened, clicked or granted.
using System;

namespace GoogleMobileAds.Api
{
	public enum AdPosition { Top, Bottom, TopLeft, TopRight, BottomLeft, BottomRight, Center }

	public class AdSize
	{
		public static readonly AdSize Banner = new AdSize(320, 50);
		public int Width { get; }
		public int Height { get; }
		public AdSize(int width, int height) { Width = width; Height = height; }
	}

	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() { return new AdRequest(); }
		}
	}

	public class BannerView
	{
		public event EventHandler<EventArgs> OnAdOpening;
		public event EventHandler<EventArgs> OnAdLeavingApplication;

		public BannerView(string adUnitId, AdSize adSize, AdPosition position) { }
		public void LoadAd(AdRequest request) { }
		public void Destroy() { }
	}
}
