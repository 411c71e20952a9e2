/*
 * Pays out a burst of coins: Activate spawns a pooled effect here, adds 10 to 14 coins to a
 * pending count (integer Random.Range excludes its max), then AddCoin gives one coin to the
 * sibling PlayerControl every 0.05 s until the count runs out.
 */
using UnityEngine;

public class CoinsPowerup : MonoBehaviour 
{
	public GameObject coinsEffect;
	private PlayerControl _player = null;
	private int _coinPool = 0;

	private void Awake()
	{
		_player = gameObject.GetComponent<PlayerControl>();

	}

	public void Activate()
	{
		var effect = ObjectPool.Create (coinsEffect);
		effect.transform.position = gameObject.transform.position;

		_coinPool += Random.Range(10, 15);
		InvokeRepeating("AddCoin", 0f, 0.05f);
	}

	private void AddCoin()
	{
		_player.AddCoin ();
		_coinPool--;

		if (_coinPool <= 0) {
			CancelInvoke();
		}
	}
}
