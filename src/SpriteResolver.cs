/*
 * Picks a sprite variant by scale and assigns it to a SpriteRenderer and/or UI Image on the same
 * object, in edit mode too. Awake chooses the entry whose scale equals the static scaleFactor, or
 * else the first entry. It then loads all sprites from Resources at assetPath plus that entry's
 * suffix and takes the one named spriteName, with or without the suffix. ForceHD and ForceSD
 * request scales 2 and 1 with no fallback.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[ExecuteInEditMode]
public class SpriteResolver : MonoBehaviour
{
    public string spriteName;
    public string assetPath;
    public List<SpriteResolution> resolutions;
    /// <summary>
    /// Shared by all instances and read only in Awake, so changing it later does not reload
    /// existing sprites.
    /// </summary>
    public static float scaleFactor = 1;

    private SpriteRenderer spriteRenderer;
    private Image imageRenderer;

    public void Preinitialize () {
        if(resolutions == null) {
            resolutions = new List<SpriteResolution>();
        }
    }

    private void Awake () {
        spriteRenderer = GetComponent<SpriteRenderer>();
        imageRenderer = GetComponent<Image>();

        // GetResolution loops over the list, so a null list would throw there; with no entries
        // nothing is loaded.
        if(resolutions != null && resolutions.Count > 0) {
            Load(GetResolution());
        }
    }

    private void Load (SpriteResolution resolution) {
        Sprite sprite = GetSprite(resolution);
        // A null sprite is still assigned below, which clears the renderer's current sprite.
        if(sprite == null) {
            Debug.LogError(string.Format("The sprite {0} doesn't exist", spriteName));
        }

        if(spriteRenderer != null) {
            spriteRenderer.sprite = sprite;
        }

        if(imageRenderer != null) {
            imageRenderer.sprite = sprite;
        }
    }

    private SpriteResolution GetResolution () {
        return GetResolution(scaleFactor);
    }

    public SpriteResolution GetResolution (float scale, bool fallback = true) {
        for(int i = 0; i < resolutions.Count; i++) {
            // Exact float comparison, so a request for 2 matches only a stored 2.
            if(resolutions[i].scale == scale) {
                return resolutions[i];
            }
        }

        if(fallback && resolutions.Count > 0) {
            Debug.LogError(string.Format("The sprite {0} doesn't exist at scale {1}, falling back to scale {2}", spriteName, scale, resolutions[0].scale));
            return resolutions[0];
        }

        return null;
    }

    private Sprite GetSprite (SpriteResolution resolution) {
        if(resolution == null) {
            return null;
        }

        string path = assetPath + resolution.suffix;
        Sprite[] sprites = Resources.LoadAll<Sprite>(path);
        if(sprites == null || sprites.Length < 1) {
            Debug.LogError("No sprite assets can be found at the path " + path + ". Please be sure to reprocess sprites");
            return null;
        }

        Sprite sprite = null;
        string prfixed = spriteName + resolution.suffix;
        for(int i = 0; i < sprites.Length; i++) {
            // With suffix @2x and spriteName coin, both coin and coin@2x match; an empty suffix
            // allows only the plain name.
            if(spriteName == sprites[i].name || (resolution.suffix.Length > 0 && prfixed == sprites[i].name)) {
                sprite = sprites[i];
                break;
            }
        }

        return sprite;
    }

    public void ForceHD () {
        Load(GetResolution(2, false));
    }

    public void ForceSD () {
        Load(GetResolution(1, false));
    }
}

[System.Serializable]
public class SpriteResolution {
    public string suffix;
    public float scale = 1;
}
