using UnityEngine;

public class MicrophoneRecord : MonoBehaviour {
	public const int MAX_REC_TIME = 180;
	
	public AudioClip clip;
	public bool recording;
	
	private bool micIn;
	private string deviceName;
	private float recordingTime;
	
	/// <summary>
	/// Always uses the first device listed and returns false when there is no microphone.
	/// </summary>
	public bool Init () {
		micIn = false;
		recording = false;
		// Get available microphone devices
		if(Microphone.devices.Length > 0)
		{
			micIn = true;
			deviceName = Microphone.devices[0];
		}
		else
		{
			micIn = false;
			Debug.Log("Microphone not Connected");
		}
		return micIn;
	}

	void Start () {
		recording = false;
	}

	void Update() {
		if(recording) {
			recordingTime += Time.deltaTime;
		}
	}
	
	/// <summary>
	/// The recording buffer is sized for MAX_REC_TIME, so it is cut down to the time actually
	/// elapsed, at most MAX_REC_TIME. Example: 44100 Hz × 2.5 s gives 110250 samples.
	/// </summary>
	void TrimClip () {
		int sampleLength = (int) (_forRec.SampleRate * Mathf.Min(recordingTime, MAX_REC_TIME));
		float[] clipSamples = new float[sampleLength];
		clip.GetData(clipSamples, 0);
		clip = AudioClip.Create("RecordedSound", clipSamples.Length, 1, _forRec.SampleRate, false, false);
		clip.SetData(clipSamples, 0);
	}
	
	public void StartRecording () {
		recording = true;
		// Non-looping recording stops on its own at 180 seconds, where the trim stops too.
		clip = Microphone.Start(deviceName, false, MAX_REC_TIME, _forRec.SampleRate);
		recordingTime = 0;
	}
	
	public void StopRecording () {
		recording = false;
		Microphone.End(deviceName);
		TrimClip();
	}
}
