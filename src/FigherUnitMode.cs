/*
 * Declares two unit modes; the trailing Count member equals 2, their number.
 */
using UnityEngine;

public enum FigherUnitMode 
{
	Offensive,
	Deffensive,
	Count
}
