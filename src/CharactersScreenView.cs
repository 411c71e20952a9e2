/*
 * Drives a three-slot character carousel for choosing and buying player skins. On entering the
 * screen it rotates a copy of the player's skin list so the equipped skin sits in the centre slot,
 * then fills the left, centre and right containers with grayscale-shaded instances. Swipes or
 * buttons shift both the skin list and the container list by one, recycle the container that falls
 * off one side for the incoming skin, and tween positions, scale, rotation and grayscale. The
 * select action buys or equips whatever skin is centred and refreshes the title and button.
 * Leaving the screen cancels tweens and destroys the instances.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CharactersScreenView : ScreenView {

    /// <summary>
    /// Slot containers in left, centre, right order; the list itself is reordered as the carousel
    /// turns, so index 1 is always the centre.
    /// </summary>
    public List<Transform> characters;
    public PlayerControl player;
    public Shader grayscaleShader;

    public TMP_Text dialogButtonText;
    public Button dialogButton;
    public GameObject dialogButtonIcon;
    public TMP_Text titleLabel;

    public float defaultRotationY;

    /// <summary>
    /// Rotated copy of the player's skins in which index 1 is the centred skin, index 0 its left
    /// neighbour and index 2 its right neighbour.
    /// </summary>
    private List<SkinInfo> _skins;
    /// <summary>
    /// Index into player.skinsInfo of the centred skin; it must stay in step with the rotation of
    /// _skins.
    /// </summary>
    private int _skinIndex;

    public override void OnEnterState(ScreenState currentState, ScreenState fromState) {
        _skins = new List<SkinInfo>(player.skinsInfo);
        _skinIndex = player.currentSkinIndex;
        if (_skinIndex < 0) {
            _skinIndex = 0;
        }
        int skin_index = _skinIndex;
        // Rotates the copy so the equipped skin lands at index 1: for index 0 the last skin moves
        // to the front; otherwise the list shifts left index-1 times, so with index 3 the list
        // 0,1,2,3,4 becomes 2,3,4,0,1.
        switch (skin_index) {
            case 0:
                SkinInfo info = _skins[_skins.Count - 1];
                _skins.RemoveAt(_skins.Count - 1);
                _skins.Insert(0, info);
                break;
            default:
                for (; skin_index != 1; skin_index--) {
                    SkinInfo first_info = _skins[0];
                    _skins.RemoveAt(0);
                    _skins.Add(first_info);
                }

                break;
        }

        // Fills only the first three entries, so at least three skins and three containers are
        // needed.
        for (int i = 0; i < 3; i++) {
            AddSkinToContainer(_skins[i], characters[i]);
        }

        UpdateCurrentSkinInfo();
        UpdateCurrentCharacters();
        AnimateCurrentCharacter();
    }

    private void AddSkinToContainer(SkinInfo skin_info, Transform container) {
        GameObject go = Instantiate(skin_info.prefab);
        go.transform.SetParent(container);
        go.transform.localPosition = Vector3.zero;
        go.transform.localRotation = Quaternion.identity;
        go.transform.localScale = skin_info.prefab.transform.localScale;

        // Reading material here gives each renderer its own material instance, so later
        // _EffectAmount changes affect only this instance.
        foreach (MeshRenderer mr in go.GetComponentsInChildren<MeshRenderer>()) {
            mr.material.shader = grayscaleShader;
        }

        // Matches the container's layer so the copy is drawn by whatever renders that layer.
        TTTUtils.SetLayerRecursively(go, container.gameObject.layer);
    }

    public override void OnExitState(ScreenState currentState) {
        foreach (Transform character_container in characters) {
            RemoveChildrens(character_container);
        }
    }

    static void RemoveChildrens(Transform character_container) {
        LeanTween.cancel(character_container.gameObject);
        for (int i = character_container.childCount - 1; i >= 0; i--) {
            Destroy(character_container.GetChild(i).gameObject);
        }
    }

    public void ActivateNextCharacter() {
        Debug.Log("ActivateNextCharacter");
        ActivateCharacter(true);
    }

    public void ActivatePreviousCharacter() {
        Debug.Log("ActivatePreviousCharacter");
        ActivateCharacter(false);
    }

    void ActivateCharacter(bool next_) {
        // Snaps every slot to its resting layout first, so a swipe during a running tween starts
        // from clean positions.
        UpdateCurrentCharacters();

        float move_duration = 0.2f;
        if (next_) {
            SkinInfo info = _skins[0];
            _skins.RemoveAt(0);
            _skins.Add(info);

            Transform container = characters[0];
            characters.RemoveAt(0);
            characters.Add(container);

            // The recycled container comes back as the new right slot, placed off-screen to the
            // right, and gets the skin after the centre.
            RemoveChildrens(characters[2]);
            AddSkinToContainer(_skins[2], characters[2]);

            // Starts the recycled right slot at x 4 so it slides in to x 2 while the others move
            // left by 2.
            container.localPosition = new Vector3(4f, 0f, 0f);
            for (int i = 0; i < 3; i++) {
                LeanTween.moveLocalX(characters[i].gameObject, (i - 1) * 2f, move_duration);
            }

            // Wraps forward; with 5 skins, index 4 becomes 0.
            _skinIndex = (_skinIndex + 1) % _skins.Count;
        }
        else {
            SkinInfo info = _skins[_skins.Count - 1];
            _skins.RemoveAt(_skins.Count - 1);
            _skins.Insert(0, info);

            Transform container = characters[characters.Count - 1];
            characters.RemoveAt(characters.Count - 1);
            characters.Insert(0, container);
            // Mirror of the forward case: the recycled container enters from x -4 and receives the
            // new left neighbour.
            container.localPosition = new Vector3(-4f, 0f, 0f);

            RemoveChildrens(characters[0]);
            AddSkinToContainer(_skins[0], characters[0]);

            for (int i = 0; i < characters.Count; i++) {
                LeanTween.moveLocalX(characters[i].gameObject, (i - 1) * 2f, move_duration);
            }

            // Wraps backward; index 0 becomes Count-1.
            _skinIndex = (_skinIndex == 0 ? _skins.Count - 1 : _skinIndex - 1);
        }

        for (int i = 0; i < 3; i++) {
            LTDescr tweenDescr = LeanTween.scale(characters[i].gameObject, Vector3.one * (i == 1 ? 1.3f : 0.7f), move_duration);
            LeanTween.rotateY(characters[i].gameObject, defaultRotationY, move_duration);
            if (i == 1) {
                // Only the centre's scale tween restarts the idle spin, once it has reached full
                // size.
                tweenDescr.onComplete = AnimateCurrentCharacter;
            }

            foreach (MeshRenderer mr in characters[i].GetComponentsInChildren<MeshRenderer>()) {
                TweenRendererGrayscale(characters[i].gameObject, mr, i == 1 ? 0f : 1f, move_duration);
            }
        }
        UpdateCurrentSkinInfo();
    }

    void UpdateCurrentCharacters() {
        for (int i = 0; i < characters.Count; i++) {
            LeanTween.cancel(characters[i].gameObject);
            // Rest positions are x -2, 0 and 2, with the centre at 1.3 scale and the sides at 0.7.
            characters[i].localPosition = new Vector3((i - 1) * 2f, 0f, 0f);
            characters[i].localScale = Vector3.one * (i == 1 ? 1.3f : 0.7f);

            foreach (MeshRenderer mr in characters[i].GetComponentsInChildren<MeshRenderer>()) {
                mr.material.SetFloat("_EffectAmount", i == 1 ? 0f : 1f);
            }
        }
    }

    void TweenRendererGrayscale(GameObject owner, MeshRenderer renderer, float value, float move_duration) {
        float rendererParamValue = renderer.material.GetFloat("_EffectAmount");
        // Skips the tween when the value is already at its target.
        if (rendererParamValue != value) {
            LeanTween.value(owner, delegate(float tween_value_) {
                // Unity reports a destroyed renderer as null, so the tween stops itself once the
                // instance has been removed.
                if (renderer != null) {
                    renderer.material.SetFloat("_EffectAmount", tween_value_);
                }
                else {
                    LeanTween.cancel(owner);
                }
            }, rendererParamValue, value, move_duration);
        }
    }

    public void SelectCurrentPlayer() {
        SkinInfo info = _skins[1];
        if (!info.bought) {
            // Without enough coins this opens the shop dialog rather than buying.
            if (Engine.inst.playerDataManager.coins >= info.cost) {
                Engine.inst.playerDataManager.BuySkin(info);
                GoogleAnalyticsV3.getInstance().LogEvent("Characters", "BuyCharacter", info.name, 1L);
            }
            else {
                player.uiController.GetComponent<ScreenManager>().ShowStateWithName("ShopDialogState");
            }
        }

        // Reads bought again, so if the purchase above marked the skin bought it is equipped in
        // the same call.
        if (info.bought) {
            player.SetSkin(_skinIndex);
            GoogleAnalyticsV3.getInstance().LogEvent("Characters", "ChangeCharacter", info.name, 1L);
            UpdateCurrentSkinInfo();
        }
    }

    void UpdateCurrentSkinInfo() {
        SkinInfo info = _skins[1];
        titleLabel.text = info.title;
        // The button is disabled while the centred skin is already equipped; its icon appears only
        // for an unbought, unequipped skin, next to the cost.
        dialogButton.interactable = _skinIndex != player.currentSkinIndex;
        dialogButtonIcon.SetActive(!(info.bought || _skinIndex == player.currentSkinIndex));
        if (_skinIndex == player.currentSkinIndex) {
            dialogButtonText.text = "Selected";
        }
        else if (info.bought) {
            dialogButtonText.text = "Use";
        }
        else {
            dialogButtonText.text = info.cost.ToString();
        }
    }

    void Update() {
        // Polls the swipe every frame; a left swipe brings the right neighbour to the centre.
        switch (SwipeManager.SwipeDirection) {
            case Swipe.Left:
                Debug.Log("Swipe Left");
                ActivateNextCharacter();
                break;
            case Swipe.Right:
                Debug.Log("Swipe Right");
                ActivatePreviousCharacter();
                break;
        }
    }

    void AnimateCurrentCharacter() {
        var go = characters[1].gameObject;
        // After a 0.5 second delay the centre turns to 1 degree, then swings between 1 and 179
        // degrees without end until its tweens are cancelled.
        LeanTween.rotateY(go, 1f, 1f).setDelay(0.5f).onComplete = delegate () {
            LeanTween.rotateY(go, 179f, 2f).setLoopPingPong();
        };
    }
}
