/*
 * Holds the per-type settings for a cell's building: icon textures, cell type, neutral tint and
 * building prefab.
 */
using System;
using UnityEngine;

[Serializable]
public class BuildingConfiguration
{
	[SerializeField]
	public Texture m_texture;
	[SerializeField]
	public Texture m_glowTexture;
	[SerializeField]
	public HexcellType m_type;
	[SerializeField]
	public Color m_neutralColor;
	[SerializeField]
	public Building m_script;
}
