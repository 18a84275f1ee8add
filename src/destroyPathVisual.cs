/*
 * Label showing where a recording was saved. It destroys itself when its TweenAlpha finishes, or
 * on the second SaveRec click from its associated button, which it unlinks first.
 */
using UnityEngine;

public class destroyPathVisual : Core {
	
	[HideInInspector]
	public GameObject SaveRec;
	
	/// <summary>
	/// The first SaveRec click is ignored, which leaves one click before removal.
	/// </summary>
	private bool isfirst = true;
	
	public override void _OnClick(GameObject obj)
    {
        switch (GetFunc(obj))
        {
            case "SaveRec":
				if(isfirst)
					isfirst=false;
				else
				{
					DeAssociate(obj);
					Destroy(gameObject);
				}
                break;
            default:
                break;
        }
    }
	
	void Awake()
	{
		// Registers the buttons and functions lists held by the Core base class.
		_init(buttons, functions);
	}
	
	void DestroyPathVisual()
	{
		Destroy(gameObject);
	}
	void Start () {
	
		EventDelegate.Add(GetComponent<TweenAlpha>().onFinished, DestroyPathVisual);
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
