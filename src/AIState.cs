/*
 * Declares four AI state values: Idle, Expansion, Deffensive and Offensive.
 */
using UnityEngine;

public enum AIState 
{
	Idle,
	Expansion,
	Deffensive,
	Offensive
}
