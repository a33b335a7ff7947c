/*
 * Declares five hexcell kinds: a core, three factory types and a wall.
 */
using UnityEngine;

public enum HexcellType 
{
	Core,
	PulsarFactory,
	BuilderFactory,
	StingerFactory,
	Wall
}
