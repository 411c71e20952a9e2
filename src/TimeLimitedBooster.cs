/*
 * A booster whose upgrade level selects a value; the constructor requires exactly one more value
 * than cost.
 */
using UnityEngine;

public class TimeLimitedBooster : Booster
{
    private float[] _values; 

    public TimeLimitedBooster(string name, int[] costs, float[] values)
        : base(name, costs)
    {
        _values = values;
        if (_costs.Length != _values.Length - 1)
        {
            throw new UnityException("Wrong booster values count");
        }
    }

	public float boosterValue
    {
        get { return _values[upgradeIndex]; }
    }

    public float nextBoosterValue
    {
        // Beyond the last level, the next value reads 0.
        get { return upgradeIndex + 1 < _values.Length ? _values[upgradeIndex + 1] : 0; }
    }
}
