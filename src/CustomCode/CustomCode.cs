/*
 * Declares a parameterless void delegate type in the CustomCode namespace.
 */
using UnityEngine;

namespace CustomCode{
	public delegate void EmptyEventHandler();
}
