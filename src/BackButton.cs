/*
 * Sends the Escape key to a replaceable static callback, onBackPressed. Awake sets defaultAction
 * to quitting the application, and SetDefaultAction copies defaultAction into onBackPressed.
 * Popups and managers swap these delegates to change what Back does.
 */
using UnityEngine;

public class BackButton : MonoBehaviour {
	
	public delegate void Func();
	public static Func onBackPressed;
	public static Func defaultAction;
	bool wasCalled = false;
	void Awake()
	{
		// Awake overwrites defaultAction, so any script that replaces it must do so after this
		// runs.
		defaultAction = new Func(delegate{
			Application.Quit();
		});
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	public static void SetDefaultAction()
	{
		onBackPressed = defaultAction;
	}
	
	// Update is called once per frame
	void Update () {
		// GetKey stays true on every frame the key is held, so wasCalled blocks repeat calls until
		// it is cleared 0.5 seconds later.
		if(Input.GetKey(KeyCode.Escape) && !wasCalled){
			wasCalled = true;
			onBackPressed();
			Invoke("SetWasCalledFalse",0.5f);
		}
		
	}
	
	void SetWasCalledFalse(){
		wasCalled = false;
	}
}
