/*
 * Declares four hexcell states: Showing, Idle, Hiding and Invisible.
 */
using UnityEngine;

public enum HexcellState 
{
	Showing,
	Idle,
	Hiding,
	Invisible
}
