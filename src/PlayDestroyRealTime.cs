/*
 * A note object that removes itself from its Parent's Core_button Notes list and destroys itself.
 * This happens two seconds after AutoFade, or once the clip's length has elapsed, whichever comes
 * first. AutoFade resets the volume and fades it linearly over those two seconds. Parent must be
 * set before _Destroy runs.
 */
using UnityEngine;
using System.Collections;



public class PlayDestroyRealTime : MonoBehaviour {
	
	
	float _time;
	
	float TotalTimeToDestroy;
	
	[HideInInspector]
	public bool isFade = false;
	[HideInInspector]
	public GameObject Parent;
	
	
	public void AutoFade()
	{
		_time=0f;
		audio.volume = 1;
		isFade =true;
		StartCoroutine("_AutoFade");
	}
	
	IEnumerator _AutoFade()
	{
		yield return new WaitForSeconds(2);
		_Destroy();
	}
	
	public void _Destroy()
	{
		Parent.GetComponent<Core_button>().Notes.Remove(gameObject);
		Destroy(gameObject);
	}
	
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(isFade){
		
			_time+=Time.deltaTime;
		
			
		 	// Dividing by two gives volume 1 at 0s, 0.5 at 1s and 0 from 2s on.
		 	audio.volume = Mathf.Lerp(1f,0f,_time/2f);

		}
		
		if(audio.clip!=null)
		{
			// This count starts on the first frame a clip is set and is not reset by AutoFade.
			TotalTimeToDestroy +=Time.deltaTime;
			if(TotalTimeToDestroy > audio.clip.length)
				_Destroy();
		}
		

		
	}
}
