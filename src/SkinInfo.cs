/*
 * Serializable skin entry holding names, cost, prefab and a hidden purchase flag.
 */
using UnityEngine;

[System.Serializable]
public class SkinInfo
{
    public string name;
    public string title;
    public int cost;
    public GameObject prefab;
    [HideInInspector]
    public bool bought;
}
