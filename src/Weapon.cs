/*
 * Names the weapon kinds as an enum nested in an otherwise empty class.
 */
using UnityEngine;

public class Weapon {
	public enum Name{RIFLE, MOSSBERG, SHOTGUN, M16, AK74, BOW, ADVANCED_BOW, CROSSBOW, ADVANCED_CROSSBOW, AUTOCROSSBOW, KNIFE_MELEE, KNIFE_RANGE, SHURIKEN, AXE, CHAINSAW, KATANA}
}
