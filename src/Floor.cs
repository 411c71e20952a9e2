/*
 * Layout data for one floor: blocks are centred on x = 0, so LeftPos and RightPos are the outer
 * block centres, e.g. 6 blocks of size 2 give -5 and 5. Stairs are on the right for even indices,
 * so consecutive floors alternate sides.
 */
using UnityEngine;

public class Floor : MonoBehaviour {
	public const int DefaultBlockCount = 6;

	public int index;
	public int blocksCount = DefaultBlockCount;
	public float blockSize = 2f;
	// for stairs
	public float floorHeight = 6f;
	public float stairsX;
	// negative for left side, positive for right side

	public Floor next;
	public Floor previous;
	public bool hasChaser;

	public float LeftPos
	{
		// negative
		get {
			return - (blocksCount - 1f) * blockSize * 0.5f;
		}
	}

	public float RightPos
	{
		// positive
		get {
			return (blocksCount - 1f) * blockSize * 0.5f;
		}
	}

	public bool StairsAtTheRight()
	{
		return index % 2 == 0;
	}

	public int StairsBlockIndex()
	{
		return StairsAtTheRight() ? blocksCount - 1 : 0;
	}
}
