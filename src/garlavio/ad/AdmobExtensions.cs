/*
 * Serializable banner and interstitial ad-unit types that pass their key to their base types.
 */
using System;
using UnityEngine;

namespace garlavio.ad
{
	[Serializable]
	public class AdmobBannerUnit : BannerAdUnit
	{
		/// <summary>
		/// Defaults to Smart unless set otherwise in the Inspector.
		/// </summary>
		public BannerSize size = BannerSize.Smart;
		public AdmobBannerUnit(string key) : base(key){}
	}

	[Serializable]
	public class AdmobInterstitialAdUnit : InterstitialAdUnit
	{
		public AdmobInterstitialAdUnit(string key) : base(key){}
	}
}
