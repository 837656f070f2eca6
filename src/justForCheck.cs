/*
 * Polls each frame for game over: the menu is shown, no pause menu is open, and no King exists. It
 * then ends the game once and loads an interstitial ad.
 */
using AdmobAdLib;
using UnityEngine;

public class justForCheck : MonoBehaviour
{
	public int count;

	private void Start ()
	{
	}
	
	private void Update ()
	{
		if (count == 0 && GameObject.Find("gameMenu") != null && GameObject.Find("PauseMenu") == null && GameObject.Find("King") == null) {
			FindObjectOfType<GameManager>().GameOver();
			AdmobAd.Instance().LoadInterstitialAd(false);
			this.count++;
		}
	}
}
