/*
 * Holds a block's slot index on its floor, set by the generator.
 */
using UnityEngine;

public class FloorBlock : MonoBehaviour {
	public int index;
}
