/*
 * Editor-creatable asset holding a single integer value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "CoinsProduct", menuName = "Inventory/List", order = 1)]
public class CoinsScriptableObject : ScriptableObject {
	public int value;
}
