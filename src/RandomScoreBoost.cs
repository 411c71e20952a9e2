/*
 * A recyclable pickup that draws a random score multiplier from a weighted table each time it is
 * reused and shows it as "x<n>" on every TextMeshPro child.
 */
using TMPro;
using UnityEngine;

public class RandomScoreBoost : MonoBehaviour, IRecyclable
{
	/// <summary>
	/// Each index is equally likely, so values repeated in the table come up more often; 10 appears
	/// once.
	/// </summary>
	private static int[] _Multipliers = new int[] {2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 2, 5, 8, 6, 3, 3, 3, 3, 3, 2, 3, 3, 2, 3, 3, 3, 3, 3, 4, 4, 4, 4, 2, 2, 4, 4, 4, 5, 5, 5, 10};

    void IRecyclable.Restart()
    {
		_multiplier = GenerateRandomMultiplier();
		
		foreach(var tm in scoreTextMeshes)
		{
			tm.text = "x" + _multiplier;
		}
    }

    void IRecyclable.Shutdown()
    {

    }

	TextMeshPro[] scoreTextMeshes;

	int _multiplier = 2;
	public int scoreMultiplier
	{
		get { return _multiplier; }
	}

    void Awake()
    {
        scoreTextMeshes = gameObject.GetComponentsInChildren<TextMeshPro>();
    }

	public static int GenerateRandomMultiplier ()
	{
		// The integer Random.Range excludes its upper bound, so every index up to Length - 1 can
		// be chosen.
		return _Multipliers[Random.Range (0, _Multipliers.Length)];
	}
}
