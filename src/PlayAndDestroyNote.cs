/*
 * Plays a clip once, fades it out and then destroys its object. PlayAndDestroy multiplies the
 * given duration by ten and starts the destroy timer, and Update lowers the volume during the
 * middle third of that time.
 */
using UnityEngine;
using System.Collections;



public class PlayAndDestroyNote : MonoBehaviour {
	
	
	float _time;
	float duration;
	bool isFade = false;
	
	
	public void PlayAndDestroy(AudioClip _clip , float _duration)
	{
		audio.volume = 1f;
		audio.PlayOneShot(_clip);
		isFade =true;
		_time=0f;
		duration = _duration*10f;
		StartCoroutine("TimerOfDestroy");
		
	}
	
	IEnumerator TimerOfDestroy()
	{
		
		yield return new WaitForSeconds(duration);
		Destroy(gameObject);
		
	}
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
		if(isFade){
		
			_time+=Time.deltaTime;
		
			// For _duration 0.3, duration is 3: the volume stays at 1 until 1s, falls to 0 by 2s
			// because Lerp clamps, and the object is destroyed at 3s.
			if(_time > duration/3f && _time < duration )
				audio.volume = Mathf.Lerp(1f,0f,(_time-duration/3f)/(duration/3f));

		}

	}
}
