/*
 * Drives the options screen: on entry it sets the Facebook, sound and version labels. Its button
 * handlers log in or out, toggle and save muting, clear saved player data, restore purchases, and
 * open the credits or privacy page. Login is asynchronous: the click subscribes to the game
 * controller's authorization event, and the handler unsubscribes itself when the event fires.
 * Leaving the screen or destroying it also unsubscribes, in case the event never fires. Shared
 * services are reached through Engine.inst and the UIController scene object.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;

public class OptionsScreenView : ScreenView
{
    public TMP_Text connectToFacebookButtonLabel;
    public TMP_Text soundButtonLabel;
	public TMP_Text versionLabel;
	public GameObject clearDataButton;

    public OptionsScreenView()
    {
    }

    #region ScreenView
    public override void OnEnterState(ScreenState currentState, ScreenState fromState)
    {
    	clearDataButton.SetActive(false);
        UpdateFacebookButtonLabel();
        UpdateSoundButtonLabel();
		versionLabel.text = "Ver. " + Application.version;
    }

    public override void OnExitState(ScreenState currentState)
    {
    	// Drops a pending login subscription, so a login that finishes after the screen is left
    	// does not call back into it.
    	Engine.inst.gameController.onAuthorizationComplete.RemoveListener(OnAuthorizationComplete);
	}

	void OnDestroy()
	{
		// Engine.inst can be null here, for example when the engine is destroyed first during
		// teardown.
		if (Engine.inst != null)
		{
			Engine.inst.gameController.onAuthorizationComplete.RemoveListener(OnAuthorizationComplete);
		}
	}
    #endregion

    private void UpdateFacebookButtonLabel()
    {
        connectToFacebookButtonLabel.text = Engine.inst.gameController.IsLoggedWithFacebook ? "Log out from Facebook" : "Login to Facebook";
    }

    private void UpdateSoundButtonLabel()
    {
        // A volume of zero means muted, so the label offers the opposite action.
        soundButtonLabel.text = (AudioListener.volume == 0) ? "Sound ON" : "Sound OFF";
    }

    public void OnConnectToFacebookButtonClick()
    {
		if (!Engine.inst.gameController.IsLoggedWithFacebook)
		{
			GameObject.Find("UIController").GetComponent<UIController>().ShowLoadingPanel();
			// Subscribed before StartLogin, so a completion raised during that call is still
			// caught.
			Engine.inst.gameController.onAuthorizationComplete.AddListener(OnAuthorizationComplete);
			Engine.inst.gameController.StartLogin();
		}
		else
		{
			Engine.inst.gameController.Logout();
			// Logout takes no callback here, so the label is refreshed at once.
			UpdateFacebookButtonLabel();
		}
    }

    private void OnAuthorizationComplete()
    {
		GameObject.Find("UIController").GetComponent<UIController>().HideLoadingPanel();
		Engine.inst.gameController.onAuthorizationComplete.RemoveListener(OnAuthorizationComplete);

        UpdateFacebookButtonLabel();
    }

    public void OnClearButtonClick()
    {
        Engine.inst.playerDataManager.ClearUserPrefs();
        GameObject.Find("UIController").GetComponent<ScreenManager>().ShowPreviousState();
    }

	public void OnRestorePurchasesButtonClick()
	{
		UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
        ui_controller.ShowLoadingPanel();
        Engine.inst.playerDataManager.RestorePurchases(delegate(bool result) {
            ui_controller.HideLoadingPanel();
            ui_controller.messageDialog.ShowDialog("Restore Purchases", result ? "Your previous purchases were restored." : "Couldn't restore your purchases.", new DialogButtonInfo("Ok"));
        });
	}

    public void OnPrivacyButtonClick()
    {
        Application.OpenURL("http://publisher.example/page/privacy-policy");
    }

    public void OnCreditsButtonClick()
    {
        ScreenManager screen_manager = GameObject.Find("UIController").GetComponent<ScreenManager>();
        if (screen_manager.currentState.name == "WelcomeOptionsDialogState")
        {
            screen_manager.ShowStateWithName("WelcomeCreditsDialogState");
        }
        else
        {
            screen_manager.ShowStateWithName("CreditsDialogState");
        }
    }

    public void OnSoundButtonClick()
    {
        // A missing key reads as 0, so the first click on a fresh install mutes: false becomes
        // true, 1 is stored and the volume is set to 0.
        bool muted = PlayerPrefs.GetInt("muted") == 1;
        muted = !muted;
        PlayerPrefs.SetInt("muted", muted ? 1 : 0);
        AudioListener.volume = muted ? 0 : 1.0f;
        UpdateSoundButtonLabel();
    }
}
