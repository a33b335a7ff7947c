/*
 * Declares two input buttons; the trailing InputButtonsCount equals 2, their number.
 */
using UnityEngine;

public enum InputButton 
{
	SelectAction,
	MoveAction,
	InputButtonsCount
}
