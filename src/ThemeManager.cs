/*
 * Chooses the active theme and keeps the choice in static fields shared by all instances.
 * TryRotateThemes switches themes on every tenth call, or when no theme is chosen yet. The first
 * rotation recorded in PlayerPrefs picks theme 0, and later rotations pick a different random
 * theme. Every rotation also writes the theme's floor texture into the floor block prefab's shared
 * material.
 */
using UnityEngine;

public class ThemeManager : MonoBehaviour
{
    private const int RotationStep = 10;
    private static int _RotationValue = 0;

    private static int _CurrentThemeIndex = -1;
	public Theme[] themes;

    public Theme CurrentTheme{ get { return themes[CurrentThemeIndex];} }
    
	public void TryRotateThemes ()
    {
        _RotationValue++;
		if (_RotationValue % RotationStep == 0 || _CurrentThemeIndex < 0)
        {
            RotateThemes();
		}
	}
	
	public void RotateThemes ()
    {
        _RotationValue = 0;

        if (PlayerPrefs.GetInt("FirstThemeShowed") == 0)
        {
            PlayerPrefs.SetInt("FirstThemeShowed", 1);
            _CurrentThemeIndex = 0;
        }
        else
        {
            int index = _CurrentThemeIndex;
            // With a single theme the loop runs only when nothing is chosen yet; with more themes
            // it repeats until the random index differs from the previous one.
            while(index == _CurrentThemeIndex && (themes.Length > 1 || index < 0))
            {
                _CurrentThemeIndex = Random.Range(0, themes.Length);
            }
        }
		
		var mr = CurrentTheme.floorBlockPrefab.GetComponentInChildren<MeshRenderer>();
		mr.sharedMaterial.mainTexture = CurrentTheme.floorBlockTexture;
	}

    public int CurrentThemeIndex
    {
        get
        {
            if (_CurrentThemeIndex < 0)
            {
                _CurrentThemeIndex = Random.Range(0, themes.Length);
            }

            return _CurrentThemeIndex;
        }
    }
}
