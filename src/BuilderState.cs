/*
 * Declares four builder states: Idle, LookingForConquering, Conquering and Established.
 */
using UnityEngine;

public enum BuilderState 
{
	Idle,
	LookingForConquering,
	Conquering,
	Established
}
