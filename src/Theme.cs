/*
 * Serializable bundle of prefabs, enemy factory, floor texture, number text colour and background
 * sprite that together make up one visual theme.
 */
using UnityEngine;

[System.Serializable]
public class Theme
{
    public GameObject floorNumberPrefab;
    public GameObject floorTopTextPrefab;
    public GameObject stairsPrefab;
    public GameObject floorBlockPrefab;
    public GameObject floorTimeBlockPrefab;
    public GameObject floorSpikeBlockPrefab;
    public GameObject chaserPrefab;
    public GameObject coinPrefab;

    public ObstacleFactory enemyFactory;
    
    public Texture floorBlockTexture;
    public Color floorNumberTextColor;

    public Sprite bg;
}
