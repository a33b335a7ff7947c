/*
 * Drives one hexagonal grid cell: it owns the Building spawned for its type, tints its graphics
 * and icon, fades them in and out of occlusion, bobs on a damped spring and runs a timed
 * destruction. SetCellType swaps the building using the world's BuildingConfiguration for the type
 * and carries a previous owner over to the new one. Energize and UnEnergize hand the building to
 * or from a core's player and recolour the cell. Colour changes go through TargetColor and
 * Occluded, which arm a timed fade in Occlude that UpdateOcclusion plays back. UpdateHexcell and
 * UpdateMovement are per-frame steps that other code calls, since the class defines no Unity
 * Update method.
 */
using UnityEngine;

/// <summary>
/// Plain pair of integer grid coordinates; being a struct, each copy is an independent value.
/// </summary>
public struct IntVector2
{
	public int x,y;

	public IntVector2(int newX, int newY) { x = newX; y = newY; }
}

public class HexCell : MonoBehaviour
{
	bool m_InUse = false;
	bool m_Energized = false;
	HexcellType m_type;

	[SerializeField]
	private bool m_occluded;
	/// <summary>
	/// Parameters of the current fade, written by Occlude and read by UpdateOcclusion;
	/// m_occlusionCurrentTime counts down to zero through delay, fade-in, stay and fade-out.
	/// </summary>
	private Color m_occlusionFromColor;
	private Color m_occlusionToColor;
	private Color m_occlusionFinalColor;
	private Color m_occlusionOriginalColor;
	private float m_occlusionDelay;
	private float m_occlusionFadeIn;
	private float m_occlusionStay;
	private float m_occlusionFadeOut;
	private float m_occlusionCurrentTime;

	[SerializeField]
	private float m_verticalVelocity;
	[SerializeField]
	public int m_assignedFrequencyIndex = 0;
	private int m_terrainNode;
	[SerializeField]
	Building m_createdBuilding;
	IntVector2 m_coordinate;
	public static Vector3 m_originalScale = new Vector3(0.95f,0.1f,0.95f);

	[SerializeField]
	private Color m_targetColor;
	[SerializeField]
	private Color m_iconTargetColor;

	[SerializeField]
	GameObject m_icon;
	[SerializeField]
	GameObject m_iconLifeBar;
	[SerializeField]
	GameObject m_graphicsObject;


	[SerializeField]
	private bool m_inDestruction;
	/// <summary>
	/// Seconds left before the destroy animation starts; it only counts down while m_inDestruction
	/// is set.
	/// </summary>
	private float m_timeToDestruction;


	public bool m_partOfAnIsland = false;

	public IntVector2 Coordinate
	{
		set
		{
			m_coordinate = value;
		}
		get
		{
			return m_coordinate;
		}
	}

	public int TerrainNode
	{
		set { m_terrainNode = value; }
		get { return m_terrainNode;}
	}

	public bool Occluded
	{
		// Only a real change of state starts a fade, and assigning the current value does nothing.
		// Each fade lasts 3 seconds: no delay, then 1 s each of fade-in, stay and fade-out.
		set
		{
			if(!value && m_occluded) //it is occluded and we want to show it
			{
				m_occluded = value;
				Occlude(m_occlusionOriginalColor, m_targetColor, 0, 1, 1, 1, m_targetColor);
				UpdateLifeBar();
			}
			else if(value && !m_occluded)//it is being shown, we want to occlude it
			{
				m_occluded = value;
				Occlude(m_targetColor, m_occlusionOriginalColor, 0, 1, 1, 1, m_occlusionOriginalColor);
				UpdateLifeBar();
			}
		}
		get
		{
			return m_occluded;
		}
	}

	public Color TargetColor
	{
		get
		{
			return m_targetColor;
		}

		// While visible, hiding and then showing the cell restarts the fade; the second Occlude
		// call overwrites the first, so the cell fades from m_occlusionOriginalColor into the new
		// colour. While occluded, only the stored colour changes.
		set
		{
			m_targetColor = value;
			if(!Occluded)
			{
				Occluded = !Occluded;
				Occluded = !Occluded;
			}
		}
	}

	public Color IconTargetColor
	{
		get
		{
			return m_iconTargetColor;
		}

		set
		{
			m_iconTargetColor = value;
		}
	}

	public Color IconColor
	{
		get
		{
			return m_iconTargetColor;
		}
		// Unlike IconTargetColor, this applies the colour at once through ForceUpdateColor.
		set
		{
			m_iconTargetColor = value;
			ForceUpdateColor();
		}
	}

	public GameObject GraphicsObject
	{
		get
		{
			return m_graphicsObject;
		}
	}



	public HexcellType GetCellType()
	{
		return m_type;
	}

	public bool IsOccupied()
	{
		return m_InUse;
	}

	public Building GetCreatedBuilding()
	{
		return m_createdBuilding;
	}

	public bool IsEnergized()
	{
		return m_Energized;
	}

	public int GetTerrainIndex()
	{
		return m_terrainNode;
	}

	public void SetCellType(HexcellType newType)
	{
		// The owner is captured before the old building is destroyed, so ownership can be handed
		// to the replacement further down.
		PlayerBase owner = null;
		if(m_createdBuilding != null && m_createdBuilding.GetPlayer())
		{
			//First remove ownership of the building endowed by the creator
			owner = m_createdBuilding.GetPlayer();
			owner.RemoveOwnership(m_createdBuilding);
			//Then destroy it
			Destroy (m_createdBuilding.gameObject);
		}


		m_type = newType;
		// The icon starts dark grey until ForceUpdateColor or a fade tints it.
		SetIconColor(new Color(0.2f,0.2f,0.2f));
		BuildingConfiguration configuration = GameLogic.m_instance.m_world.GetBuildingConfiguration(m_type);
		m_icon.renderer.material.mainTexture = configuration.m_texture;
		m_icon.renderer.material.SetTexture("_BorderTex", configuration.m_glowTexture);


		//Instantiate Prefab
		m_createdBuilding = (GameObject.Instantiate(configuration.m_script.gameObject) as GameObject).GetComponent<Building>();
		m_createdBuilding.name = this.name + "_" + m_createdBuilding.name;
		m_createdBuilding.transform.parent = this.gameObject.transform;
		m_createdBuilding.transform.localPosition = new Vector3(0,0,0);
		m_createdBuilding.SetParentHexcell(this);


		TargetColor = configuration.m_neutralColor;


		// The new building starts inactive and with Life 0, which also keeps its life bar hidden
		// in UpdateLifeBar.
		m_createdBuilding.SetActive(false);

		//if the cell was previously belonging to a player, assign the building to the player
		if(owner)
		{
			owner.GainOwnership(m_createdBuilding);
		}

		m_occlusionOriginalColor = new Color(0.5f,0.5f,0.5f,0.025f);
		m_createdBuilding.Life = 0;
	}



	public Color GetIconFillingColor()
	{
		return m_icon.renderer.material.GetColor("_FillColor");
	}
	public Color GetIconColor()
	{
		return m_icon.renderer.material.color;
	}

	public float GetIconFilling()
	{
		return m_icon.renderer.material.GetFloat("_FillAmount");
	}

	private void SetIconFillingColor(Color c)
	{
		m_icon.renderer.material.SetColor("_FillColor", c);
	}
	private void SetIconColor(Color c)
	{
		m_icon.renderer.material.color = c;
	}
	public void SetIconFilling(float t)
	{
		// An occluded cell always shows an empty icon fill.
		if(m_occluded)
			t = 0;
		m_icon.renderer.material.SetFloat("_FillAmount", t);
	}

	private void SetColor(Color col)
	{
		m_graphicsObject.renderer.material.SetColor("_TintColor", col);
	}

	public void Energize(Building core)
	{
		m_Energized = true;
		core.GetPlayer().GainOwnership(m_createdBuilding);
		TargetColor = core.GetPlayer().GetBuildingColor(GetCellType());
		// The as cast yields null when core is not a Core, so OnEnergized can receive null.
		m_createdBuilding.OnEnergized(core as Core);
	}

	public void UnEnergize(Building core)
	{
		// Uses Unity's object truth test, so a destroyed core or player counts as missing, just as
		// null does.
		if(!core)
			return;
		if(!core.GetPlayer())
			return;

		m_Energized = false;
		core.GetPlayer().RemoveOwnership(m_createdBuilding);
		BuildingConfiguration configuration = GameLogic.m_instance.m_world.GetBuildingConfiguration(m_type);
		TargetColor = configuration.m_neutralColor;

		m_createdBuilding.OnUnEnergized();
	}

	public void UpdateHexcell()
	{
		// Both branches advance a running fade in the same way.
		if(m_occluded == false)
		{
			if(m_occlusionCurrentTime > 0)
				UpdateOcclusion();
		}
		else //We are in the fog, but did we lose our vision of the cell?
		{
			if(m_occlusionCurrentTime > 0)
				UpdateOcclusion();
		}

		// Destruction runs in two stages: when the countdown reaches zero it starts the
		// HexcellDestroy animation, and on later frames, once that animation is no longer playing,
		// the cell is queued with the world for removal.
		if(m_inDestruction)
		{
			if(m_timeToDestruction <= 0) //if we are about to destroy, 
			{
				if(GraphicsObject.animation.IsPlaying("HexcellDestroy" ) == false)//and the animation hasnt started, noone will help us
				{
					GameLogic.m_instance.m_world.AddHexagonToBeDestroyed(this);//In two frames, plz
				}
			}
			else
			{
				m_timeToDestruction -= Time.deltaTime;
				if(m_timeToDestruction <= 0)
				{
					GraphicsObject.animation.CrossFade("HexcellDestroy");
				}
			}
		}
	}

	public void UpdateLifeBar()
	{
		// The bar is hidden when the building has no life or the cell is occluded; otherwise it
		// fills by Life/MaxLife, so 30 of 120 gives 0.25, tinted with the target colour. The float
		// cast keeps the division fractional.
		if(m_createdBuilding.Life <= 0 || Occluded)
		{
			m_iconLifeBar.renderer.enabled = false;
			return;
		}
		m_iconLifeBar.renderer.enabled = true;
		float t = (float)m_createdBuilding.Life/m_createdBuilding.MaxLife;
		m_iconLifeBar.renderer.material.SetFloat("_FillAmount", t);
		m_iconLifeBar.renderer.material.SetColor("_FillColor", m_targetColor);
	}

	private void ForceUpdateColor()
	{
		if(m_occluded)
		{
			SetColor(m_occlusionOriginalColor);
			SetIconColor(m_occlusionOriginalColor);
		}
		else
		{
			SetColor(m_targetColor);
			SetIconColor(m_iconTargetColor);
		}
	}

	public void UpdateOcclusion()
	{
		// When no fade is running, snap to the resting colour for the current occlusion state.
		if(m_occlusionCurrentTime <= 0)
		{
			//Make sure color is correctly stablished
			ForceUpdateColor();

			return;
		}

		m_occlusionCurrentTime -= Time.deltaTime;

		// With Occlude(..., 0, 1, 1, 1, ...) the time starts at 3. Above 2 is the fade-in, where
		// 2.5 gives dimmer 0.5, a colour halfway from the from colour to the to colour. Between 1
		// and 2 the to colour holds. Below 1 it lerps by time/fadeOut.
		if(m_occlusionCurrentTime > m_occlusionFadeIn + m_occlusionStay + m_occlusionFadeOut)
		{
			return;
		}
		if(m_occlusionCurrentTime > m_occlusionStay + m_occlusionFadeOut)
		{
			float dimmer = (m_occlusionCurrentTime - (m_occlusionStay+m_occlusionFadeOut))/(m_occlusionFadeIn);
			Color l = Color.Lerp(m_occlusionFromColor, m_occlusionToColor, (1.0f-dimmer));
			SetColor(l);
			SetIconColor(l);
			return;
		}
		if(m_occlusionCurrentTime > 
			m_occlusionFadeOut)
		{
			SetColor(m_occlusionToColor);
			SetIconColor(m_occlusionToColor);
			return;
		}
		// The fade-out gives the final colour at time 1 and moves to the to colour as time nears
		// 0. A time exactly equal to m_occlusionFadeOut matches no branch and leaves the colour
		// unchanged for that frame.
		if(m_occlusionCurrentTime < 
			m_occlusionFadeOut)
		{
			float dimmer = (m_occlusionCurrentTime)/(m_occlusionFadeOut);
			Color l = Color.Lerp(m_occlusionToColor, m_occlusionFinalColor, (dimmer));
			SetColor(l);
			SetIconColor(l);
			return;
		}


	}
	public void Occlude(Color fromColor, Color color, float delay, float fadeIn, float stay, float fadeOut, Color occludeToColor)
	{
		m_occlusionFromColor = fromColor;
		m_occlusionToColor = color;
		m_occlusionFinalColor = occludeToColor;
		m_occlusionDelay = delay;
		m_occlusionFadeIn = fadeIn;
		m_occlusionStay = stay;
		m_occlusionFadeOut = fadeOut;
		m_occlusionCurrentTime = delay+fadeIn+stay+fadeOut;
	}

	public void UpdateMovement()
	{
		if(m_inDestruction)
			return;
		//SDM
		Vector3 pos = transform.localPosition;
		// Damped spring toward y = 0 with unit mass: acceleration = -100·y - 10·v. Example: y =
		// 0.1, v = 0 and dt = 0.02 give v = -0.2 and y = 0.096.
		float k = 100;
		float c = -10;
		float force = k*-pos.y + c*m_verticalVelocity;
		float acceleration = force;
		m_verticalVelocity += acceleration*Time.deltaTime;
		// Velocity is updated before position. Below 0.01 the cell stops where it is, so it can
		// rest slightly off zero.
		if(Mathf.Abs(m_verticalVelocity) < 0.01f)
			return;

		//Governing equation
		pos.y += m_verticalVelocity*Time.deltaTime;
		// Caps the rise at 0.2 and turns the velocity downward.
		if(pos.y >0.2)
		{
			pos.y = 0.2f;
			m_verticalVelocity = -Mathf.Abs(m_verticalVelocity);
		}
		transform.localPosition = pos;
		//SDM
	}

	public void Vibrate(float speed)
	{
		m_verticalVelocity += speed;
	}

	public void Destroy(float time)
	{
		// Only the first call counts; later calls neither shorten nor extend the countdown.
		if(m_inDestruction)
			return;
		m_timeToDestruction = time;
		m_inDestruction = true;
	}
}
