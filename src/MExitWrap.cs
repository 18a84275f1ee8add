/*
 * Static exit-dialog actions that share one flag, _showOffer, which starts true and is flipped by
 * OfferTrigger. YesAction shows an exit interstitial when the flag is set and quits otherwise.
 * NoAction shows a mandatory interstitial when the flag is set and can also destroy a popup passed
 * to it.
 */
using UnityEngine;

public class MExitWrap : MonoBehaviour {
	private static bool _showOffer = true;
	private static bool _enable = true;
	
	public static bool showOffer
	{
		get{
			return _showOffer;
		}
	}
	
	
	public static bool enable
	{
		get
		{
			// Each read calls setInterstitialListener and returns its result.
			return AMMobInterstitialManager.setInterstitialListener ();
		}
		
	}
	public static void YesAction ()
	{
		if(showOffer){
			AMMobInterstitialManager.showInterstitialOnExit ();
		}
		else {
			Application.Quit ();
		}
		
		
	}
	
	public static void NoAction (GameObject popupToKill = null)
	{	
		
		if(showOffer){
			AMMobInterstitialManager.showMandatoryInterstitial ();
		}
		
		if (popupToKill != null){
			Destroy (popupToKill);
		}
		
	}
	
	
	public static void OfferTrigger ()
	{
		_showOffer = !_showOffer;
	}
}
