using UnityEngine;

/// <summary>
/// Base for anything a player can own, unit or building: its life, level and player, the stats of
/// its level, the selection feedback, and the damage that kills it.
/// </summary>
public abstract class Ownership : MonoBehaviour
{
	public delegate void OwnershipEvent(Ownership ownership);
	public event OwnershipEvent OnOwnershipDied;

	/// <summary>
	/// Radius in cells that this ownership reveals in the fog of war.
	/// </summary>
	[SerializeField]
	private int m_visionRange;

	private int m_life;
	private int m_maxLife;
	private float m_constructionTime;
	protected int m_level;
	private PlayerBase m_player;

	public GameObject m_feedbackSelection;

	public int Life
	{
		get { return m_life; }
		set { m_life = value; }
	}

	public int MaxLife
	{
		get { return m_maxLife; }
		set { m_maxLife = value; }
	}

	public float ConstructionTime
	{
		get { return m_constructionTime; }
		set { m_constructionTime = value; }
	}

	public int VisionRange
	{
		get { return m_visionRange; }
	}

	/// <summary>
	/// The stats of the current level are applied as soon as the ownership exists.
	/// </summary>
	public virtual void Awake()
	{
		SetUpStats(m_level);
	}

	public virtual void Start()
	{
	}

	public virtual void Update()
	{
	}

	public virtual void OnDisable()
	{
	}

	public virtual void Select()
	{
		if(m_feedbackSelection)
			m_feedbackSelection.SetActive(true);
	}

	public virtual void UnSelect()
	{
		if(m_feedbackSelection)
			m_feedbackSelection.SetActive(false);
	}

	public virtual void OnAction(HexCell hexcell)
	{
	}

	public virtual void OnKilled()
	{
	}

	public virtual void SetUpStats(int level)
	{
	}

	public int GetLevel()
	{
		return m_level;
	}

	public bool IsAlive()
	{
		return m_life > 0;
	}

	/// <summary>
	/// Null while nobody owns it.
	/// </summary>
	public PlayerBase GetPlayer()
	{
		return m_player;
	}

	public void SetPlayer(PlayerBase player)
	{
		m_player = player;
	}

	public HexCell GetHexcell()
	{
		return GameLogic.m_instance.m_world.GetHexCell(transform.position);
	}

	public IntVector2 GetHexCoordinate()
	{
		return GameLogic.m_instance.m_world.Vector3ToIntVector(transform.position);
	}

	/// <summary>
	/// Nothing happens to one already dead. The player hears of every hit; the hit that takes Life to
	/// 0 runs OnKilled and then raises OnOwnershipDied.
	/// </summary>
	public virtual void ApplyDamage(int damage)
	{
		if(!IsAlive())
			return;

		m_life -= damage;

		if(m_player)
			m_player.OnOwnershipAttacked(this);

		if(m_life <= 0)
		{
			OnKilled();

			if(OnOwnershipDied != null)
				OnOwnershipDied(this);
		}
	}
}
