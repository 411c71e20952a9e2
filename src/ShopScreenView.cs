/*
 * Runs the shop screen. On entry it binds each coin item to its product and renders it, shows the
 * remove-ads state, and starts a countdown timer that ticks once a second if any product is
 * special. Purchase buttons show a loading panel and call the player data manager. Its callback
 * hides the panel, then plays a sound on success or shows a failure dialog otherwise. Leaving the
 * screen cancels the timer.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class ShopScreenView : ScreenView
{
    public ShopCoinsItem[] productItems;
    public Text removeAdsCostLabel;
    public GameObject removeAdsCheck;
    public GameObject removeAdsWaiting;

    [SerializeField]
    AudioSource purchaseSuccessSound;

    #region ScreenView
    public override void OnEnterState(ScreenState currentState, ScreenState fromState)
    {
        bool has_specials = false;

        foreach (ShopCoinsItem item in productItems)
        {
            // coinsProduct must be bound first, because UpdateView reads it.
            item.coinsProduct = Engine.inst.playerDataManager.GetCoinsProductById("" + item.id);
            item.UpdateView();
			if (item.coinsProduct.isSpecial)
			{
				has_specials = true;
			}
        }

        UpdateRemoveAdsProductView();

		if (has_specials)
		{
			// Started by name with InvokeRepeating, with the first tick after one second;
			// OnExitState and UpdateSpecialItemsTime cancel it by the same name.
			InvokeRepeating("UpdateSpecialItemsTime", 1.0f, 1.0f);
		}
    }

    public override void OnExitState(ScreenState currentState)
    {
		CancelInvoke("UpdateSpecialItemsTime");
    }
    #endregion

    private void UpdateRemoveAdsProductView()
    {
        bool bought = Engine.inst.playerDataManager.removeAdsProductBought;
        string cost = Engine.inst.playerDataManager.removeAdsProductCost;
        // There are three displays: bought shows the check, unbought with a known cost shows the
        // price, and unbought with no cost yet shows the waiting indicator.
        removeAdsCostLabel.gameObject.SetActive(!bought && !string.IsNullOrEmpty(cost));
        removeAdsCheck.SetActive(bought);
        removeAdsWaiting.SetActive(!bought && string.IsNullOrEmpty(cost));
        if (!bought)
        {
            removeAdsCostLabel.text = cost;
        }
    }

	private void UpdateSpecialItemsTime()
	{
		DateTime now = DateTime.Now;
		bool has_specials = false;

		foreach (ShopCoinsItem item in productItems)
		{
			if (item.coinsProduct.isSpecial)
			{
				if (item.coinsProduct.endTime > now)
				{
					has_specials = true;
					item.UpdateTime();
				}
				else
				{
					// An expired offer is cleared on its product and the item is redrawn as a
					// normal pack. Once no offer is running, the timer stops.
					item.coinsProduct.isSpecial = false;
					item.UpdateView();
				}

			}
		}

		if (!has_specials)
		{
			CancelInvoke("UpdateSpecialItemsTime");
		}
	}

    public void OnCoinsProductClick(ShopCoinsItem product_item)
    {
        UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
        CoinsProduct product = Engine.inst.playerDataManager.GetCoinsProductById("" + product_item.id);
        ui_controller.ShowLoadingPanel();
		// The loading panel stays up until the callback. Any status other than Success shows
		// the failure dialog.
		Engine.inst.playerDataManager.BuyCoinsProductWithId(product.id, delegate(PlayerDataManager.PurchaseStatus purchase_status_) {
			ui_controller.HideLoadingPanel();

			if (purchase_status_ != PlayerDataManager.PurchaseStatus.Success)
			{
				string title = "Purchase Failed!";
				string description = "No money was removed from your account.";
                ui_controller.messageDialog.ShowDialog(title, description, new DialogButtonInfo("Ok"));
			}
            else
            {
                purchaseSuccessSound.Play();
            }
        });
    }

    public void OnRemoveAdsButtonClick()
    {
        UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();

        // An already owned product only gets a notice, with no loading panel and no purchase call.
        if (Engine.inst.playerDataManager.removeAdsProductBought)
        {
            ui_controller.messageDialog.ShowDialog("Remove Ads", "Already purchased!", new DialogButtonInfo("Ok"));
            return;
        }

        ui_controller.ShowLoadingPanel();
        Engine.inst.playerDataManager.BuyRemoveAds(delegate(PlayerDataManager.PurchaseStatus purchase_status_) {
            ui_controller.HideLoadingPanel();
            // Refreshed whatever the status, so the check or price matches the manager's flag
            // after the attempt.
            UpdateRemoveAdsProductView();

            if (purchase_status_ != PlayerDataManager.PurchaseStatus.Success)
            {
                string title = "Purchase Failed!";
                string description = "No money was removed from your account.";
                ui_controller.messageDialog.ShowDialog(title, description, new DialogButtonInfo("Ok"));
            }
            else
            {
                purchaseSuccessSound.Play();
            }
        });
    }
}
