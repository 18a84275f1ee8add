/*
 * Enums that say which event starts an animation or tween, which way it plays, and whether its
 * object is enabled before playing or disabled after.
 */
using UnityEngine;

namespace AnimationOrTween
{

public enum Trigger
{
	OnClick, OnHover, OnPress,
	OnHoverTrue, OnHoverFalse,
	OnPressTrue, OnPressFalse,
	OnActivate, OnActivateTrue, OnActivateFalse,
	OnDoubleClick,
	OnSelect, OnSelectTrue, OnSelectFalse,
}

/// <summary>
/// The sign of each value gives the play direction, and zero means toggle.
/// </summary>
public enum Direction { Reverse = -1, Toggle = 0, Forward = 1, }
public enum EnableCondition { DoNothing = 0, EnableThenPlay = 1, }
public enum DisableCondition { DisableAfterReverse = -1, DoNotDisable = 0, DisableAfterForward = 1, }
}
