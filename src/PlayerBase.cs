using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A player: the ownerships it holds, the colours of its buildings, and the flocking of its units.
/// PlayerController adds the human's input on top.
/// </summary>
public class PlayerBase : MonoBehaviour
{
	/// <summary>
	/// One colour per HexcellType, in the enum's order.
	/// </summary>
	[SerializeField]
	private Color[] m_buildingColors;

	protected List<Ownership> m_ownerships = new List<Ownership>();

	public List<Ownership> Ownerships
	{
		get { return m_ownerships; }
	}

	public Color GetBuildingColor(HexcellType type)
	{
		return m_buildingColors[(int)type];
	}

	public virtual void GainOwnership(Ownership ownership)
	{
		m_ownerships.Add(ownership);
		ownership.SetPlayer(this);
		ownership.OnOwnershipDied += OnOwnershipDied;
	}

	public void RemoveOwnership(Ownership ownership)
	{
		m_ownerships.Remove(ownership);
		ownership.OnOwnershipDied -= OnOwnershipDied;

		if(ownership.GetPlayer() == this)
			ownership.SetPlayer(null);
	}

	public virtual void RemoveAllOwnerships()
	{
		foreach(Ownership ownership in m_ownerships.ToArray())
		{
			RemoveOwnership(ownership);
		}
	}

	public void Reset()
	{
		RemoveAllOwnerships();
	}

	public virtual void OnOwnershipDied(Ownership ownership)
	{
		RemoveOwnership(ownership);
	}

	public virtual void OnOwnershipAttacked(Ownership ownership)
	{
	}

	public virtual void Update()
	{
		foreach(Unit unit in GetUnits())
		{
			unit.UpdateFlocking();
		}
	}

	/// <summary>
	/// Its living units.
	/// </summary>
	public List<Unit> GetUnits()
	{
		List<Unit> units = new List<Unit>();
		foreach(Ownership ownership in m_ownerships)
		{
			Unit unit = ownership as Unit;
			if(unit != null && unit.IsAlive())
				units.Add(unit);
		}
		return units;
	}

	public List<Unit> GetUnitsInRadius(Vector3 position, float radius)
	{
		List<Unit> units = new List<Unit>();
		foreach(Ownership ownership in GetOwnershipsInRadius(position, radius))
		{
			Unit unit = ownership as Unit;
			if(unit != null)
				units.Add(unit);
		}
		return units;
	}

	/// <summary>
	/// Its living ownerships within radius of the position.
	/// </summary>
	public List<Ownership> GetOwnershipsInRadius(Vector3 position, float radius)
	{
		List<Ownership> result = new List<Ownership>();
		foreach(Ownership ownership in m_ownerships)
		{
			if(ownership.IsAlive() && (ownership.transform.position - position).sqrMagnitude <= radius * radius)
				result.Add(ownership);
		}
		return result;
	}
}
