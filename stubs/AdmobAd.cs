// Stand-in for the AdMob ad plugin. No ad service exists here: it only prints that an ad was asked for.
using System;

namespace AdmobAdLib {
	public class AdmobAd {
		static AdmobAd instance;

		public static AdmobAd Instance() {
			if(instance==null) {
				instance=new AdmobAd();
			}
			return instance;
		}

		public void LoadInterstitialAd(bool flag) {
			Console.WriteLine("ad: interstitial ad asked for");
		}
	}
}
