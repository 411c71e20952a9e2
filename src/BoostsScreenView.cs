/*
 * Screen state for buying booster upgrades and the double-coins purchase. On entry it binds each
 * BoosterItem to the matching booster from the player data manager, then refreshes every row and
 * the double-coins block. Clicking a row upgrades it when coins suffice, opens the shop state when
 * they don't, or reports it maxed, then plays a click sound. The double-coins purchase answers
 * through a callback, and a loading panel stays up until that callback runs.
 */
using UnityEngine;
using UnityEngine.UI;

public class BoostsScreenView : ScreenView
{
    public BoosterItem rocketBoosterItem;
    public BoosterItem shieldBoosterItem;
    public BoosterItem bootsBoosterItem;
    public BoosterItem scoreMultiplierBoosterItem;
    public BoosterItem additionalLivesBoosterItem;
    public Text doubleCoinsCostLabel;
    public GameObject doubleCoinsCheck;
    public GameObject doubleCoinsWaiting;
    public AudioSource defaultButtonClickSound;
    public AudioSource upgradeButtonClickSound;

    [SerializeField]
    private AudioSource purchaseSuccessSound;

    public override void OnEnterState(ScreenState currentState, ScreenState fromState)
    {
        // Bindings are redone on every entry, so the rows read whatever booster objects the
        // manager holds at that moment.
        rocketBoosterItem.booster = Engine.inst.playerDataManager.rocketBooster;
        shieldBoosterItem.booster = Engine.inst.playerDataManager.shieldBooster;
        bootsBoosterItem.booster = Engine.inst.playerDataManager.bootsBooster;
        scoreMultiplierBoosterItem.booster = Engine.inst.playerDataManager.scoreMultiplierBooster;
        additionalLivesBoosterItem.booster = Engine.inst.playerDataManager.additionalLivesBooster;

        UpdateBoosterItems();
        UpdateDoubleCoinsView();
    }

    void UpdateBoosterItems()
    {
        rocketBoosterItem.updateView();
        shieldBoosterItem.updateView();
        bootsBoosterItem.updateView();
        scoreMultiplierBoosterItem.updateView();
        additionalLivesBoosterItem.updateView();
    }

    void UpdateDoubleCoinsView()
    {
        // There are three states. Purchased shows the check. Unpurchased with a known price shows
        // the price. Unpurchased with a null or empty price shows the waiting object instead.
        doubleCoinsCheck.SetActive(Engine.inst.playerDataManager.hasDoubleCoins);

        string cost = Engine.inst.playerDataManager.doubleCoinsCost;
        doubleCoinsCostLabel.gameObject.SetActive(!Engine.inst.playerDataManager.hasDoubleCoins && !string.IsNullOrEmpty(cost));
        doubleCoinsWaiting.SetActive(!Engine.inst.playerDataManager.hasDoubleCoins && string.IsNullOrEmpty(cost));

        // The text is only written while unpurchased; after purchase the label is hidden anyway.
        if (!Engine.inst.playerDataManager.hasDoubleCoins)
        {
            doubleCoinsCostLabel.text = cost;
        }
    }


    public void OnBoosterItemClick(BoosterItem booster_item)
    {
        UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();

        // The default sound plays for every outcome except a successful upgrade.
        AudioSource tempAudioSource = defaultButtonClickSound;

        if (booster_item.booster.canUpgrade)
        {
            // This is the same affordability test the row styling uses, e.g. 100 coins against a
            // cost of 100 upgrades.
            if (Engine.inst.playerDataManager.coins >= booster_item.booster.boosterCost)
            {
                Engine.inst.playerDataManager.UpgradeBooster(booster_item.booster);
                // Every row is refreshed, not just the clicked one, because spending coins can
                // change which other rows are affordable.
                UpdateBoosterItems();                
                tempAudioSource = upgradeButtonClickSound;
            }
            else
            {
                ui_controller.GetComponent<ScreenManager>().ShowStateWithName("ShopDialogState");
            }
        }
        else
        {
            ui_controller.messageDialog.ShowDialog("BOOST UPGRADE", "Boost is fully upgraded!", new DialogButtonInfo("Ok"), null);
        }

        tempAudioSource.Play();
    }

    public void OnDoubleCoinsItemClick()
    {
        UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();

        if (Engine.inst.playerDataManager.hasDoubleCoins)
        {
            ui_controller.messageDialog.ShowDialog("Double Coins", "Already purchased!", new DialogButtonInfo("Ok"), null);
        }
        else
        {
            // The panel is hidden first thing in the callback, so it goes away whether the
            // purchase succeeds or fails.
            ui_controller.ShowLoadingPanel();
            Engine.inst.playerDataManager.BuyDoubleCoins(purchase_status_ =>
            {
                ui_controller.HideLoadingPanel();
                // The block is refreshed before the status check, so it reflects the manager's
                // state whatever the outcome.
                UpdateDoubleCoinsView();

                // Any status other than Success gets the same failure dialog.
                if (purchase_status_ != PlayerDataManager.PurchaseStatus.Success)
                {
                    string title = "Purchase Failed!";
                    string message = "No money was removed from your account.";

                    ui_controller.messageDialog.ShowDialog(title, message, new DialogButtonInfo("Ok"), null);
                }
                else
                {
                    purchaseSuccessSound.Play();
                }
            });
        }
    }
}
