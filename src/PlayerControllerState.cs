using UnityEngine;

/// <summary>
/// Declares two player controller states: Idle and InMenu.
/// </summary>
public enum PlayerControllerState 
{
	Idle,
	InMenu
}
