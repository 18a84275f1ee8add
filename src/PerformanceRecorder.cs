/*
 * Records the game's audio output, optionally mixed with the microphone, into a numbered mono WAV
 * file. The MicRec and Rec buttons share one isRecord toggle, and each sends a click to the other
 * button while the other's mode is active. While recOutput is set, OnAudioFilterRead appends
 * samples to buffer. StopRecording mixes those samples with the microphone clip, saves the result
 * through SavWav, shows the saved path and sends a playlist update.
 */
using UnityEngine;
using System.Collections.Generic;
using System;


public class PerformanceRecorder : Core {
	
	public GameObject MicRecButton;
	public GameObject RecButton;
	public GameObject PrefabPathVisual;
	public GameObject PathWidget;
	private GameObject popup=null;
	
	private MicrophoneRecord micRec;
	
	private bool recOutput=false;
	private bool isRecord = false;
	private bool isWithMic = false;
	private bool isOnlyRec = false;
	
	
	private List<float> buffer;
	private float timer;
	

	
	
    public override void _OnClick(GameObject obj)
    {
        switch (GetFunc(obj))
        {
            case "MicRec":
				
				if(isOnlyRec)
					RecButton.GetComponent<Core_button>().SendMessage("OnClick");
				
				// isRecord is shared by both buttons, so this toggle also reflects any state the
				// other button left.
				isRecord = !isRecord;
				obj.GetComponent<UIButton>().state =isRecord ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
				if(isRecord)
				{
					// isWithMic must be set before StartRecording, which checks it to start the
					// microphone.
					isWithMic=true;
					StartRecording();
				}
				else
				{
					// StopRecording runs before isWithMic is cleared, so it still mixes and stops
					// the microphone.
					StopRecording();
					isWithMic=false;
				}
                break;
			case "Rec":
				if(isWithMic)
					MicRecButton.GetComponent<Core_button>().SendMessage("OnClick");
				
				isRecord = !isRecord;
				obj.GetComponent<UIButton>().state =isRecord ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
				if(isRecord)
				{
					isOnlyRec=true;
					StartRecording();
				}
				else
				{
					StopRecording();
					isOnlyRec=false;
				}
                break;
            default:
                break;
        }
    }
	
	
	
	

	
	void Awake() {
		
		base.Awake();
		// The path and sample rate are stored in _forRec so StopRecording can read them when it
		// saves.
		_forRec.path = Application.persistentDataPath;

		if (MicRecButton != null) Associate(MicRecButton, "MicRec");
		if(RecButton != null) Associate(RecButton, "Rec");
		
		_forRec.SampleRate = AudioSettings.outputSampleRate;
		// Stereo output is assumed by OnAudioFilterRead, which keeps every second sample.
		AudioSettings.speakerMode = AudioSpeakerMode.Stereo;
		micRec = GetComponent<MicrophoneRecord>();
	}
	
	
	void Update() {
	}
	
	
	public void StartRecording() {
		
		Debug.Log("Start recording");
		// A fresh buffer on each start drops samples from any earlier take.
		buffer = new List<float>();
		recOutput = true;
		if(isWithMic)
			micRec.StartRecording();

	}
	
    
	public void StopRecording() {
		
		recOutput = false;
		
		if(isWithMic)
			micRec.StopRecording();
		
		// The clip is mono, with one sample per buffered value, at the output sample rate read in
		// Awake.
		AudioClip recordClip = AudioClip.Create("PerformanceRecord", buffer.Count, 1, _forRec.SampleRate, false, false);
		
		// The mic array is sized to the buffer so both arrays share indexes; GetData fills it from
		// the start of the mic clip.
		float [] MicClip = new float[buffer.Count];
		if(isWithMic)
			micRec.clip.GetData(MicClip, 0);
		
		
		
		
		
		float [] Mixing = new float [buffer.Count];
		
		for(int i=0; i < buffer.Count; i++)
		{
			if(isWithMic)
				Mixing[i] = buffer[i]+MicClip[i];
			else
				Mixing[i] = buffer[i];
		}
		recordClip.SetData(Mixing, 0);
		
		// The counter starts at 1 and is saved incremented, so the first take is named
		// performance_record_1 and the next performance_record_2.
		int rec_number = PlayerPrefs.GetInt("rec_number",1);
		string rec_name="performance_record_"+rec_number;
		PlayerPrefs.SetInt("rec_number", rec_number+1);
		string path = _forRec.path;
		SavWav.Save(path, rec_name, recordClip);
		

		
		// The path visual is placed and sized to match PathWidget, and its label shows the full
		// file path.
		if(PrefabPathVisual != null)
		{
			GameObject pathVisual = Instantiate(PrefabPathVisual) as GameObject;
			pathVisual.transform.parent = PathWidget.transform;
			pathVisual.transform.localScale= new Vector3(1f,1f,1f);
			pathVisual.transform.position = PathWidget.transform.position;
			pathVisual.GetComponent<UITexture>().width = PathWidget.GetComponent<UIWidget>().width;
			pathVisual.GetComponent<UITexture>().height = PathWidget.GetComponent<UIWidget>().height;
			pathVisual.transform.FindChild("Label").GetComponent<UILabel>().text=path+"/"+rec_name;
			
			// The button that made the recording becomes the visual's SaveRec button;
			// destroyPathVisual ignores the first SaveRec click and removes the visual on the next
			// one.
			if(isWithMic)
				pathVisual.GetComponent<destroyPathVisual>().SaveRec = MicRecButton;
			else if(isOnlyRec)
				pathVisual.GetComponent<destroyPathVisual>().SaveRec = RecButton;
			pathVisual.GetComponent<destroyPathVisual>().Associate(pathVisual.GetComponent<destroyPathVisual>().SaveRec, "SaveRec");
		}

		
		
		_SendMessege("UpdatePlaylist", number,1);
	}
	
	void OnAudioFilterRead (float[] data, int channels) {
		if (recOutput) 
		{
			// Stepping by two keeps the left channel of the interleaved data, so 2048 values
			// become 1024 samples; the channels argument is not read.
			for (int i = 0; i < data.Length; i += 2) 
			{
				buffer.Add(data[i]);
			}
		}
	}
	

}
