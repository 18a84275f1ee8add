/*
 * Slides UI panels in and out with NGUI position tweens, each panel paired with a control that
 * travels alongside it. Awake pairs controls[0] with buttons[0] in two maps and registers function
 * names, then _Start computes tween endpoints for each panel by its function name. Clicks and
 * messages are routed by function name into the doToggle methods. Each doToggle reads the current
 * open flag, plays both tweens forward or in reverse, then flips the flag and remembers the
 * control that opened it. For the top panel, addDelegate swaps the tween's finish callback so the
 * button background texture changes after each slide ends.
 */
using System.Collections.Generic;
using UnityEngine;

public class Core_Panels : Core
{
	/// <summary>
	/// Each doToggle method reads its flag's old value to choose the tween direction, and only then
	/// flips it.
	/// </summary>
	bool isOpenTop;
	bool isOpenLeft;
	bool isOpenRight;
	bool isOpenBot;
	bool press;

	/// <summary>
	/// Control that opened each side, or null when that side is closed; CloseTopBot and
	/// CloseLeftRight toggle only the non-null ones.
	/// </summary>
	GameObject OpenedLeft;
	GameObject OpenedRight;
	GameObject OpenedTop;
	GameObject OpenedBot;

	public GameObject box;
	public GameObject[] controls;

	int k = 0;

	/// <summary>
	/// Maps a control to the panel it moves, while InvertPanelsControl holds the same pairs
	/// reversed. Awake adds both entries together, and the indexers throw for any object not paired
	/// there.
	/// </summary>
	private Dictionary<GameObject, GameObject> panelsControl = new Dictionary<GameObject, GameObject> ();
	private Dictionary<GameObject, GameObject> InvertPanelsControl = new Dictionary<GameObject, GameObject> ();
	/// <summary>
	/// Holds the latest TopOpened callback added to the top tween, so the next close can remove
	/// that exact delegate instance.
	/// </summary>
	private EventDelegate del;

	public Texture Opened;
	public Texture Closed;

	public override void _Start (GameObject obj)
	{
		switch (GetFunc (obj)) {
		case "PanelLeft":
			StartPanelLeft (obj);
			break;
		case "PanelRight":
			StartPanelRight (obj);
			break;
		case "PanelTop":
			StartPanelTop (obj);
			break;
		case "PanelBot":
			StartPanelBot (obj);
			break;
		}
	}

	public override void _OnClick (GameObject obj)
	{
		switch (GetFunc (obj)) {
		// Shuts every open side through its own toggle, so the flags and remembered controls reset
		// too.
		case "box":
			if(isOpenTop || isOpenBot) {
				CloseTopBot();
			}
			if(isOpenLeft || isOpenRight) {
				CloseLeftRight();
			}
			break;
		case "OpenTop":
			// Left and right are closed first so the top panel never opens alongside them.
			CloseLeftRight();

			doToggleTop(obj);
			break;
		}
	}

	public override void _OnPress (GameObject obj, bool ispressed)
	{
		switch (GetFunc (obj)) {
		case "OpenTop":
			press = ispressed;
			break;
		}
	}

	public override void _OnHover (GameObject obj, bool isOver)
	{
		switch (GetFunc (obj)) {
		}
	}

	public override void _ReciveMessage (string func, int from)
	{
		switch (func) {
		case "Close":
			CloseTopBot();
			break;
		case "Open":
			// Goes through the click path with the paired control, so this toggles: an already
			// open top panel would close.
			_OnClick(controls[0]);
			break;
		}
	}

	private void doToggleLeft(GameObject obj)
	{
		// Left, right and bottom follow the top toggle's order, without button state or texture
		// callbacks.
		addDelegate (panelsControl[obj], isOpenLeft, GetFunc(obj));
		OpenClose (panelsControl[obj], isOpenLeft);
		isOpenLeft = !isOpenLeft;
		if (isOpenLeft)
		{
			OpenedLeft = obj;
		}
		else
		{
			OpenedLeft = null;
		}
	}

	private void doToggleRight(GameObject obj) 
	{
		addDelegate (panelsControl[obj], isOpenRight, GetFunc (obj));
		OpenClose (panelsControl[obj], isOpenRight);
		isOpenRight = !isOpenRight;
		if (isOpenRight)
		{
			OpenedRight = obj;
		}
		else
		{
			OpenedRight = null;
		}
	}

	private void doToggleTop(GameObject obj)
	{
		// addDelegate and OpenClose both take the flag before it flips, so false means opening;
		// the flag changes only after the tweens start.
		addDelegate (panelsControl[obj], isOpenTop, GetFunc(obj));
		OpenClose (panelsControl[obj], isOpenTop);
		isOpenTop = !isOpenTop;
		// Keeps the button looking pressed while the panel is open.
		obj.GetComponent<UIButton>().state = (isOpenTop) ? UIButtonColor.State.Pressed : UIButtonColor.State.Normal;
		if (isOpenTop)
		{
			OpenedTop = obj;
		}
		else
		{
			OpenedTop = null;
		}
	}

	private void doToggleBot(GameObject obj) 
	{
		addDelegate (panelsControl[obj], isOpenBot, GetFunc (obj));
		OpenClose (panelsControl[obj], isOpenBot);
		isOpenBot = !isOpenBot;
		if (isOpenBot)
		{
			OpenedBot = obj;
		}
		else
		{
			OpenedBot = null;
		}
	}

	void CloseTopBot () 
	{
		if (OpenedTop != null) {
			doToggleTop(OpenedTop);
		}
		if (OpenedBot != null) {
			doToggleBot(OpenedBot);		
		}
	}

	void CloseLeftRight() 
	{
		if (OpenedLeft != null) {
			doToggleLeft(OpenedLeft);
		}
		if (OpenedRight != null) {
			doToggleRight(OpenedRight);
		}
	}
	/// <summary>
	/// state is the open flag before the toggle, so true means the panel is about to close.
	/// </summary>
	void addDelegate(GameObject tweener, bool state, string _ForPanel) {
		if (state) {
			if (box != null)
			{
				// Box depth becomes 4 during a close and -1 during an open, the same value Awake
				// sets.
				box.GetComponent<UIWidget> ().depth = 4;
			}
			switch (_ForPanel) 
			{
			case "OpenTop":
				// Removes the pending TopOpened and adds TopClosed, so only the callback for the
				// current direction fires when the tween ends.
				tweener.GetComponent<TweenPosition> ().onFinished.Remove (del);
				EventDelegate.Add (tweener.GetComponent<TweenPosition> ().onFinished, TopClosed);
				break;
			}
		} else {
			if (box != null)
			{
				box.GetComponent<UIWidget> ().depth = -1;
			}
			switch (_ForPanel) 
			{
			case "OpenTop":
				EventDelegate.Remove (tweener.GetComponent<TweenPosition> ().onFinished, TopClosed);
				// Stored in del because a newly built anonymous delegate would not match this one
				// when it is removed later.
				del = new EventDelegate (delegate() {
					TopOpened(_ForPanel);});
				tweener.GetComponent<TweenPosition> ().onFinished.Add (del);
				break;
			}
		}
	}

	private void TopOpened(string panel) {
		// Shows the Opened texture on the background child of buttons[0] once the opening tween
		// finishes.
		buttons [0].transform.FindChild ("background").GetComponent<UITexture> ().mainTexture = Opened;
	}

	private void TopClosed() {
		buttons [0].transform.FindChild ("background").GetComponent<UITexture> ().mainTexture = Closed;
	}

	private void StartPanelLeft(GameObject panel) 
	{
		GameObject control = InvertPanelsControl [panel];
		// Puts the control against the panel's right edge and moves both by the panel width.
		// Example: panel x=-200, width 100, control width 20 gives control x=-200+50+10=-140
		// tweening to -40, while the panel goes from -200 to -100.
		control.transform.localPosition = new Vector3 (panel.transform.localPosition.x + panel.GetComponent<UIWidget> ().width / 2 + control.GetComponent<UIWidget> ().width / 2, control.transform.localPosition.y, control.transform.localPosition.z);

		control.GetComponent<TweenPosition> ().from = control.transform.localPosition;
		control.GetComponent<TweenPosition> ().to.x = control.transform.localPosition.x + panel.GetComponent<UIWidget> ().width;
		control.GetComponent<TweenPosition> ().to.y = control.transform.localPosition.y;

		panel.GetComponent<TweenPosition> ().from = panel.transform.localPosition;
		panel.GetComponent<TweenPosition> ().to.x = panel.transform.localPosition.x + panel.GetComponent<UIWidget> ().width;
		panel.GetComponent<TweenPosition> ().to.y = panel.transform.localPosition.y;
	}

	private void StartPanelRight(GameObject panel)
	{
		GameObject control = InvertPanelsControl [panel];
		// Mirror of the left setup: panel x=200, width 100, control width 20 puts the control at
		// 200-50-10=140, tweening to 40.
		control.transform.localPosition = new Vector3 (panel.transform.localPosition.x - panel.GetComponent<UIWidget> ().width / 2 - control.GetComponent<UIWidget> ().width / 2, control.transform.localPosition.y, control.transform.localPosition.z);

		control.GetComponent<TweenPosition> ().from = control.transform.localPosition;
		control.GetComponent<TweenPosition> ().to.x = control.transform.localPosition.x - panel.GetComponent<UIWidget> ().width;
		control.GetComponent<TweenPosition> ().to.y = control.transform.localPosition.y;
		
		panel.GetComponent<TweenPosition> ().from = panel.transform.localPosition;
		panel.GetComponent<TweenPosition> ().to.x = panel.transform.localPosition.x - panel.GetComponent<UIWidget> ().width;
		panel.GetComponent<TweenPosition> ().to.y = panel.transform.localPosition.y;
	}

	/// <summary>
	/// Places the paired control just below the panel and gives both the same travel, so they
	/// slide as one. For example, with panel y=0, panel height 100 and control height 30, control sits
	/// at y=0-50-15=-65 and tweens to -165, while the panel tweens from 0 to -100. The heights use
	/// integer division, so an odd size loses half a unit.
	/// </summary>
	private void StartPanelTop(GameObject panel)
	{
		GameObject control = InvertPanelsControl [panel];
		control.transform.localPosition = new Vector3 (control.transform.localPosition.x, panel.transform.localPosition.y - panel.GetComponent<UIWidget> ().height / 2 - control.GetComponent<UIWidget>().height / 2, control.transform.localPosition.z);

		control.GetComponent<TweenPosition> ().from = control.transform.localPosition;
		control.GetComponent<TweenPosition> ().to.x = control.transform.localPosition.x;
		control.GetComponent<TweenPosition> ().to.y = control.transform.localPosition.y - panel.GetComponent<UIWidget> ().height;
		
		panel.GetComponent<TweenPosition> ().from = panel.transform.localPosition;
		panel.GetComponent<TweenPosition> ().to.x = panel.transform.localPosition.x;
		panel.GetComponent<TweenPosition> ().to.y = panel.transform.localPosition.y - panel.GetComponent<UIWidget> ().height;
	}

	private void StartPanelBot(GameObject panel)
	{
		GameObject control = InvertPanelsControl [panel];

		// Control sits on the panel's top edge, and both rise by the panel height.
		control.transform.localPosition = new Vector3 (control.transform.localPosition.x, panel.transform.localPosition.y + panel.GetComponent<UIWidget> ().height / 2 + control.GetComponent<UIWidget> ().height/2, control.transform.localPosition.z);

		control.GetComponent<TweenPosition> ().from = control.transform.localPosition;
		control.GetComponent<TweenPosition> ().to.x = control.transform.localPosition.x;
		control.GetComponent<TweenPosition> ().to.y = control.transform.localPosition.y + panel.GetComponent<UIWidget>().height;
		
		panel.GetComponent<TweenPosition> ().from = panel.transform.localPosition;
		panel.GetComponent<TweenPosition> ().to.x = panel.transform.localPosition.x;
		panel.GetComponent<TweenPosition> ().to.y = panel.transform.localPosition.y + panel.GetComponent<UIWidget> ().height;
	}

	private void OpenClose(GameObject panel, bool isOpen)
	{
		// isOpen is the state before the toggle: a closed panel plays forward to its to position,
		// an open one plays back to from. The escape message is Close while open and empty after
		// closing.
		if (!isOpen) {
			panel.GetComponent<TweenPosition>().PlayForward();
			InvertPanelsControl[panel].GetComponent<TweenPosition>().PlayForward();
			SetEscapeMessege("Close");
		} else {
			panel.GetComponent<TweenPosition>().PlayReverse();
			InvertPanelsControl[panel].GetComponent<TweenPosition>().PlayReverse();	
			SetEscapeMessege(string.Empty);
		}
	}

	void SetSprite(GameObject obj, string SpriteName, string child)
	{
		// Leaves the sprite unchanged when the child's atlas is missing or lacks the named sprite.
		if(obj.transform.FindChild(child).GetComponent<UISprite>().atlas == null || obj.transform.FindChild (child).GetComponent<UISprite>().atlas.GetSprite(SpriteName) == null)
		{
			return;
		}
		obj.transform.FindChild (child).GetComponent<UISprite> ().spriteName = SpriteName;
	}

	private void Awake () 
	{
		_init (
			buttons,
			functions
			);
		// Only the first control and first button are paired; the StartPanel and doToggle lookups
		// depend on this pairing.
		if (controls [0] != null && buttons [0] != null) {
			panelsControl.Add (controls [0], buttons [0]);
			InvertPanelsControl.Add (buttons [0], controls [0]);
			// Gives the control the OpenTop name that GetFunc reports in _OnClick and _OnPress.
			Associate (controls [0], "OpenTop");
		}
		if (box != null) {
			Associate (box, "box");
			box.GetComponent<UIWidget> ().depth = -1;
		}
		isOpenTop = false;
		isOpenLeft = false;
		isOpenRight = false;
		isOpenBot = false;

	}
		


	private void Start () {

	}

	private void Update () {

	}
}

public class accordList
{
	public List<int> idKey;
	public accordList(int[] _idKeys)
	{
		idKey = new List<int> ();
		// Copies the keys, so later writes to the passed array do not change idKey.
		foreach (var item in _idKeys) {
			idKey.Add(item);
		}
	}
}
