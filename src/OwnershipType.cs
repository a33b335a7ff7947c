/*
 * Declares eight ownership kinds covering units, the core, factories and walls.
 */
using UnityEngine;

public enum OwnershipType 
{
	Builder,
	Pulsar,
	Stinger,
	Core,
	FactoryBuilder,
	FactoryStinger,
	FactoryPulsar,
	Wall
	
}
