/*
 * Named upgrade with a per-level cost table; upgradeIndex selects the next cost, and once it
 * reaches the table length upgrades stop and boosterCost reports 0.
 */
using UnityEngine;

public class Booster
{
	public string name = null;

	protected int[] _costs = null;
	public int upgradeIndex = 0;

	public Booster(string name_, int[] costs_)
	{
		name = name_;
		_costs = costs_; 
	}

	public int boosterCost { get { return upgradeIndex < _costs.Length ? _costs[upgradeIndex] : 0; } }
	public bool canUpgrade { get { return upgradeIndex < _costs.Length; } }
	public int upgradesCount { get { return _costs.Length; } }
}
