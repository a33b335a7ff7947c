using UnityEngine;

/// <summary>
/// Sits on a unit's graphics object. The Die and Attack clips' animation events call OnDie and
/// OnAttack by name, which raise the events that the unit listens to.
/// </summary>
public class AnimationScript : MonoBehaviour
{
	public delegate void AnimationCallback();

	public event AnimationCallback OnDieEvent;
	public event AnimationCallback OnAttackEvent;

	public void OnDie()
	{
		if (OnDieEvent != null)
			OnDieEvent();
	}

	public void OnAttack()
	{
		if (OnAttackEvent != null)
			OnAttackEvent();
	}
}
