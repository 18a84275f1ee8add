/*
 * Builds the exit dialog and connects its controls to MExitWrap. If an exit prefab is set, Start
 * makes ShowExitDialog both the default and the current Back action. ShowExitDialog creates the
 * prefab under dialogRoot and hooks up its offer toggle, Yes button and No button.
 */
using UnityEngine;

public class InterstitialManager : MonoBehaviour {
	
	public GameObject exitDialogPrefab;

	public GameObject dialogRoot;
	
	private UIExitPopup eDialog;
	void Start () {
		if(exitDialogPrefab){
			BackButton.defaultAction = new BackButton.Func(delegate{
				ShowExitDialog (); 
			});
			BackButton.SetDefaultAction ();
		}
	}
	
	
	public void ShowExitDialog(){
		if (exitDialogPrefab == null) {
			return;
		}
		eDialog = NGUITools.AddChild(dialogRoot , exitDialogPrefab).GetComponent<UIExitPopup>();
		// Each change of the toggle flips MExitWrap's offer flag.
		EventDelegate.Add(eDialog.mShowOffer.onChange , delegate{
			MExitWrap.OfferTrigger ();
		});
		EventDelegate.Add(eDialog.mYes.onClick ,delegate{
			// With the offer off, Yes quits at once; with it on, YesAction shows the exit
			// interstitial.
			if(!MExitWrap.showOffer){
				Application.Quit();
			}
			MExitWrap.YesAction();
		});
		EventDelegate.Add(eDialog.mNo.onClick , delegate{
			MExitWrap.NoAction();
			eDialog.Close();
		});
	}
	
	
	public static bool uShowRightNow = false;
	public static bool uShown = false;
}
