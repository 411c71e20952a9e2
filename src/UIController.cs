/*
 * Drives the in-game HUD and menu flow. It moves between the welcome and game screen states
 * through the sibling ScreenManager, shows rewarded ads and credits coins for them, and pauses or
 * resumes play. Pause freezes Time.timeScale and swaps the audio snapshot. Resume then runs a
 * countdown in real time, one second per tick, and its last tick calls ResumeLogic, which undoes
 * each Pause step. The Update methods copy score, multiplier, coins, lives and best score into
 * their labels.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using TMPro;

public class UIController : MonoBehaviour {

    public GameObject pauseButton;
    [SerializeField]
    private AudioSource _tickSound;

    public GameObject resumePanel;
    public TMP_Text coinsTextMesh;

    public TMP_Text scoreTextMesh;
    public TMP_Text highscoreTextMesh;
    public TMP_Text livesTextMesh;

    public TextMeshProUGUI scoreMultiplierTextMesh;
    public TextMeshProUGUI coinsLabel;
    public GameObject loadingPanel;
    public MessageDialog messageDialog;
    public NewsDialog newsDialog;

    public Camera towerCamera;
    public Camera characterCamera;
    public RenderTexture rt;

    public PlayerControl player;

    public GameObject screenshotLogo;

    /// <summary>
    /// Set while a resume countdown is running, so repeated Resume calls don't start a second chain
    /// of delayed ticks.
    /// </summary>
    bool _countdownInitiated;
    /// <summary>
    /// Holds the number the next countdown tick will show; it ends at -1 after the final tick.
    /// </summary>
    int _countdown;


    void Start()
    {
        // If initialization has already finished, the welcome screen is skipped and play starts at
        // once with the tower's player activated.
        if (Engine.inst.gameController.isInitializationComplete)
        {
            GameObject.Find("Tower").GetComponent<Tower>().player.gameObject.SetActive(true);
            GetComponent<ScreenManager>().ShowStateWithName("GameState");
        }
        else
        {
            GetComponent<ScreenManager>().ShowStateWithName("WelcomeScreenState");
        }
        UpdateTopMenu();
    }

    public void ShowRewardedAd()
    {
        Debug.Log("ShowRewardedAd "+Advertisement.gameId+" "+Advertisement.isInitialized+" "+Advertisement.isSupported+" ");
        // Only the "rewardedVideo" placement is used; when it isn't ready, the player gets a
        // dialog instead of the ad.
        if (Advertisement.IsReady("rewardedVideo"))
        {
            ShowOptions options = new ShowOptions();
            options.resultCallback = OnShowRewardComplete;
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            messageDialog.ShowDialog("Free Coins", "The video can't be loaded at this moment, please try again in a little while.", new DialogButtonInfo("Ok"));
        }
    }

    private void OnShowRewardComplete(ShowResult result)
    {
        // One analytics event is logged per ad result, and its action records whether coins were
        // granted, the ad was skipped or it failed.
        EventHitBuilder evt = new EventHitBuilder()
            .SetEventCategory("AdRewards");

        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown. ok.");
                Engine.inst.playerDataManager.AddCoinsForRewardedVideo();
                evt.SetEventAction("GotCoins");
                // update screens
                ScreenState current = GetComponent<ScreenManager>().currentState;
                if (current != null)
                {
                    foreach (GameObject view in current.gameObjects)
                    {
                        DetailsScreenView dsv = view.GetComponent<DetailsScreenView>();

                        if (dsv != null)
                        {
                            dsv.UpdateButtonsBadges();
                        }
                    }
                }

                break;
            case ShowResult.Skipped:
                messageDialog.ShowDialog("Failed to get coins", "The ad was skipped before reaching the end.", new DialogButtonInfo("Ok"));
                evt.SetEventAction("SkipCoinsObtaining");
                break;
            case ShowResult.Failed:
                messageDialog.ShowDialog("Failed to get coins", "The video can't be loaded at this moment, please try again in a little while.", new DialogButtonInfo("Ok"));
                evt.SetEventAction("FailedCoinsObtaining");
                break;
        }

        GoogleAnalyticsV3.getInstance().LogEvent(evt);
    }

    public void Pause()
    {
        // Switches to the pause audio mix at once (zero transition time), then freezes game time.
        GetComponent<ScreenManager>().pauseSnapshot.TransitionTo(0);
        Time.timeScale = 0;
        pauseButton.SetActive(false);
        resumePanel.SetActive(true);
    }

    public void EndGame() {
        ScreenManager manager = GetComponent<ScreenManager>();
        if (manager.currentState.gameObject.name == "GameState")//check whether at game state and not died during dialog
        {
            Engine.inst.playerDataManager.EndGame(player.score, player.coins, player.currentFloor.index);
            Engine.inst.playerDataManager.resetAdditionalLives();

            manager.ShowStateWithName("DetailsDialogState");
        }
        // Powerups and the tutorial are shut down whatever the current state was.
        if (player.gameObject.activeSelf)
        {
            player.DeactivatePowerups();
        }
        GameObject tutorial = GameObject.Find("Tutorial");
        if (tutorial)
        {
            tutorial.GetComponent<TutorialController>().Deactivate();
        }
    }

    public void ReloadScene() {
        ObjectPool.Clear();
        SceneManager.LoadScene(0);
    }

    public void Resume()
    {
        if (_countdownInitiated)
        {
            return; //we are already in the process of resuming the game, don't disturb, just ignore
        }

        // The panel can't be clicked during the countdown; ResumeLogic makes it clickable again.
        resumePanel.GetComponent<Button>().interactable = false;

        _countdownInitiated = true;
        _countdown = Consts.DefaultPauseCountdown;
        resumePanel.transform.FindChild("ResumeButton").gameObject.SetActive(false);
        CountdownUpdate();
    }

    /// <summary>
    /// Each tick shows _countdown, plays the tick sound and, while the value is above zero,
    /// schedules the next tick one real second later; setIgnoreTimeScale is needed because
    /// timeScale is 0 while paused. For example, starting from 3, the ticks show 3, 2, 1, 0 over
    /// three seconds, and the 0 tick restores the resume button, clears the flag and resumes play.
    /// </summary>
    void CountdownUpdate()
    {
        GameObject el = resumePanel.transform.FindChild("Countdown").gameObject;
        el.SetActive(true);
        TMP_Text numberObject = el.GetComponent<TMP_Text>();
        numberObject.text = _countdown.ToString();
        _tickSound.Play();
        if (_countdown > 0)
        {
            LeanTween.delayedCall(1, CountdownUpdate).setIgnoreTimeScale(true);
        }
        else
        {
            el.SetActive(false);
            resumePanel.transform.FindChild("ResumeButton").gameObject.SetActive(true);
            _countdownInitiated = false;
            ResumeLogic();
        }

        // The decrement runs after the next tick is scheduled, so the delayed call sees the next
        // lower number; after the 0 tick the value is -1, which Resume overwrites.
        _countdown--;
    }

    void ResumeLogic()
    {
        // Reverses Pause step by step: normal time, a clickable panel, the pause button shown
        // again, the panel hidden and the game audio mix restored.
        Time.timeScale = 1;
        resumePanel.GetComponent<Button>().interactable = true;
        pauseButton.SetActive(true);
        resumePanel.SetActive(false);

        GetComponent<ScreenManager>().gameSnapshot.TransitionTo(0);
    }

    public void Test()
    {
        GameObject.Find("HUDCanvas").SetActive(false);
    }

    public void UpdateCoins(int coins) {
        coinsTextMesh.text = coins.ToString();
    }

    public void UpdateLives(int lives) {
        livesTextMesh.text = lives.ToString();
    }

    public void UpdateScore(int score, int scoreMultiplier) {
        scoreTextMesh.text = score.ToString();
        // The multiplier label appears only above 1; for example, 3 shows "x3", and 1 or less
        // hides the label.
        if (scoreMultiplier > 1) {
            scoreMultiplierTextMesh.gameObject.SetActive(true);
            scoreMultiplierTextMesh.text = "x" + scoreMultiplier.ToString();
        } else {
            scoreMultiplierTextMesh.gameObject.SetActive(false);
        }
    }

    public void UpdateHighscore(int score) {
        highscoreTextMesh.text = "Best: " + score.ToString();
    }

    public void UpdateTopMenu()
    {
        coinsLabel.text = Engine.inst.playerDataManager.coins.ToString();
    }

    public void ShowLoadingPanel() {
        loadingPanel.SetActive(true);
    }

    public void HideLoadingPanel() {
        loadingPanel.SetActive(false);
    }

    /// <summary>
    /// Returns whether play actually started, so WelcomeScreenView removes its logo only on
    /// success; before initialization completes, the tap does nothing.
    /// </summary>
    public bool OnTapToPlayClick()
    {
        if (Engine.inst.gameController.isInitializationComplete)
        {
            GameObject.Find("Tower").GetComponent<Tower>().player.gameObject.SetActive(true);
            ScreenManager manager = GetComponent<ScreenManager>();
            manager.ShowStateWithName("GameState");
            return true;
        }
        return false;
    }

    public void OpenSoldaRioUrl() {
        Application.OpenURL("http://soldario.com");
    }

    public void ShowNewsBanner() {
        BannerInfo bannerInfo = Engine.inst.gameController.bannerInfo;
        newsDialog.ShowBanner(bannerInfo);
    }
}
