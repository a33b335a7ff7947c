/*
 * Declares four button input states: Up, Down, Triggered and Released.
 */
using UnityEngine;

public enum InputState 
{
	Up,
	Down,
	Triggered,
	Released
}
