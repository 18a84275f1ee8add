/*
 * Declares a parameterless void delegate type in the AMAnalytics namespace.
 */
using UnityEngine;

namespace AMAnalytics
{
	public delegate void EmptyEventHandler();
}
