/*
 * Fills one booster row of the upgrade screen from its assigned Booster. It sets the title for
 * time-limited boosters, the cost and its icon, and a cost style that shows when the player's
 * coins fall short. It then shows either progress toggles or a progress text. Callers assign
 * booster first and call updateView again after any change.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BoosterItem : MonoBehaviour
{
    public TMP_Text titleLabel;
    public TMP_Text costLabel;
    public TMP_Text progressLabel;
    public Transform progressbar;
    public GameObject costIcon;
    /// <summary>
    /// Captured from the prefab on the first time-limited update, so each suffix is added to the
    /// base text rather than stacked onto the last suffix.
    /// </summary>
    private string _titleString;

    public Booster booster = null;

    public Material cantBuyMaterial;
    Material _defaultCostMaterial;
    Color _defaultCostColor;
    public Color cantBuyUpdateColor = Color.white;

    public virtual void updateView()
    {
        // With no booster assigned, the row keeps whatever it showed before.
        if (booster == null)
        {
            return;
        }

        if (booster is TimeLimitedBooster)
        {
            if (_titleString == null)
            {
                _titleString = titleLabel.text;
            }

            var timeLimitedBooster = (booster as TimeLimitedBooster);
            if (booster.canUpgrade)
            {
                // Shows the seconds the next upgrade adds, e.g. value 10, next 15 gives " +5s"; the
                // float difference is rounded to the hundredths the values are given in.
                titleLabel.text = _titleString + " +" + (timeLimitedBooster.nextBoosterValue - timeLimitedBooster.boosterValue).ToString("0.##") + "s";
            }
            else
            {
                // When fully upgraded it shows the current seconds instead, e.g. boosterValue 20
                // gives " (20s)".
                titleLabel.text = _titleString + " (" + timeLimitedBooster.boosterValue + "s)";
            }
        }

        costLabel.text = booster.canUpgrade ? booster.boosterCost.ToString() : string.Empty;
        costIcon.SetActive(booster.canUpgrade);

        // The label's own colour and material are captured once, before any switch, so the
        // can't-buy style can be undone. A null material means they have not been captured yet.
        if (_defaultCostMaterial == null)
        {
            _defaultCostMaterial = costLabel.fontSharedMaterial;
            _defaultCostColor = costLabel.color;
        }

        // For example, 90 coins against a cost of 100 switches to the can't-buy colour and
        // material.
        if (Engine.inst.playerDataManager.coins < booster.boosterCost)
        {
            costLabel.color = cantBuyUpdateColor;
            costLabel.fontSharedMaterial = cantBuyMaterial;
        }
        else
        {
            costLabel.color = _defaultCostColor;
            costLabel.fontSharedMaterial = _defaultCostMaterial;
        }

        if (progressbar != null)
        {
            progressbar.gameObject.SetActive(booster.canUpgrade);
            progressLabel.gameObject.SetActive(!booster.canUpgrade);

            if (booster.canUpgrade) // update borders only if we have an active borders
            {
                // Each child toggle is one pip. With upgradeIndex 2, children 0 and 1 are on and
                // the rest are off.
                for (int i = 0; i < progressbar.childCount; i++)
                    progressbar.GetChild(i).GetComponent<Toggle>().isOn = i < booster.upgradeIndex;
            }
        }
        else
        {
            // Rows without a progress bar show the count as text, e.g. "You have: 2/5", or
            // "Maxed".
            progressLabel.text = booster.canUpgrade ? string.Format("You have: {0}/{1}", booster.upgradeIndex, booster.upgradesCount) : "Maxed";
        }
    }
}
