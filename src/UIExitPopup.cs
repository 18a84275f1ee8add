/*
 * Exit dialog. Start anchors the background to the first UIRoot and makes Back do nothing. Close
 * plays the scale tween in reverse, restores the default Back action and destroys the dialog when
 * the tween finishes.
 */
using UnityEngine;

public class UIExitPopup : MonoBehaviour {
	
	public UIButton mYes;
	public UIButton mNo;
	public UIToggle mShowOffer;
	public UIButton mBackgroud;
	
	void Start () {
		mBackgroud.GetComponent<UIWidget>().SetAnchor(UIRoot.list[0].transform);
		BackButton.onBackPressed = new BackButton.Func(delegate(){
			
		});
	}
	
	public void Close(){
		OnCancel ();
	}
	
	
	
	void OnCancel ()
	{
		TweenScale it = GetComponent<TweenScale> ();
		// The object is captured in a local so the finish callback destroys this dialog.
		GameObject killObj = this.gameObject;
		EventDelegate.Add (it.onFinished , delegate{
			Destroy (killObj);
		});
		// Back is restored before the closing animation ends.
		BackButton.SetDefaultAction ();
		it.PlayReverse();
	}
}
