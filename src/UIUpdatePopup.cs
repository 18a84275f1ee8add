/*
 * Update popup with a message and a spinning progress tween. Start anchors the background to the
 * first UIRoot and makes Back do nothing, so Back cannot dismiss the popup. Close plays the scale
 * tween in reverse, restores the default Back action and destroys the popup when the tween
 * finishes.
 */
using UnityEngine;

public class UIUpdatePopup : MonoBehaviour {
	
	
	public UILabel mMessage;
	public TweenRotation progress;
	public UIButton mBackgroud;
	
	 void Start ()
	{
		mBackgroud.GetComponent<UIWidget>().SetAnchor(UIRoot.list[0].transform);
		BackButton.onBackPressed = new BackButton.Func(delegate(){
			
		});
	}
	
	public void SetMessage(string text){
		mMessage.text = text;
	}
	
	public void SetProgressSpinTime (float time)
	{
		// The tween duration sets the time for one spin, so a smaller value spins faster.
		progress.duration = time;
	}
	
	public void Close(){
		OnCancel ();
	}
	
	void OnCancel ()
	{
		TweenScale it = GetComponent<TweenScale> ();
		GameObject killObj = this.gameObject;
		EventDelegate.Add (it.onFinished , delegate{
			Destroy (killObj);
		});
		BackButton.SetDefaultAction ();
		it.PlayReverse();
	}
}
