/*
 * Holds the objects a screen state shows, and whether it opens as a popup.
 */
using UnityEngine;

public class ScreenState : MonoBehaviour
{
	public GameObject[] gameObjects;
    public bool isPopup;
}
