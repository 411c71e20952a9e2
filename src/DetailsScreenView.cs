/*
 * Runs the post-battle results screen. On the first entry it sizes the leaderboard tables to the
 * screen, slides the panel in and counts the score and coin labels up; on every entry it refreshes
 * the labels, badges, Facebook button and both leaderboards. It is the data source for two
 * Prinovio table views and feeds them rows from the game controller's friends and global lists.
 * OnEnterState adds listeners for the game controller's score, leaderboard and avatar events, and
 * OnExitState or OnDestroy removes them. Failed network calls retry every 5 seconds through Invoke
 * until exit cancels them, and a rewarded ad can double the coins once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class DetailsScreenView : ScreenView, Prinovio.ITableViewDataSource 
{
    /// <summary>
    /// Count-up tweens last value / textTweeenSpeed seconds in integer division, capped at
    /// textTweenMaxDuration: a score of 7 gives 7 / 5 = 1 second, and a score of 400 gives 80,
    /// capped to 2.
    /// </summary>
    private const int textTweeenSpeed = 5;
    private const int textTweenMaxDuration = 2;

    public Prinovio.TableView friendsLeaderboardTableView;
    public Prinovio.TableView globalLeaderboardTableView;

    public RectTransform waitingFriendsTransform;
    public RectTransform waitingGlobalTransform;

    public PlayerScoreListItem playerScoreItemPrefab;

    public TMPro.TMP_Text scoreLabel;
    public TMPro.TMP_Text coinsLabel;
    public Button doubleCoinsButton;
    public Image doubleCoinsBorder;
    public GameObject connectToFacebookButton;
    public RawImage photoImage;
    public TMPro.TMP_Text boostsBadgeText;
    public TMPro.TMP_Text heroBadgeText;

    public PlayerControl player;

    /// <summary>
    /// Row sources for the two tables. The friends list may be a copy with the player appended; the
    /// global field is the game controller's own list.
    /// </summary>
    private List<PlayerScore> _friendsLeaderboardData = new List<PlayerScore>();
    private List<PlayerScore> _globalLeaderboardData = new List<PlayerScore>();

    /// <summary>
    /// Maps a player id to the cell last built for it in each table, so OnAvatarLoaded can put a
    /// late-loading avatar into the shown item.
    /// </summary>
    private Dictionary<string, PlayerScoreListItem> _friendsLeaderboardItemsDictionary = new Dictionary<string, PlayerScoreListItem>();
    private Dictionary<string, PlayerScoreListItem> _globalLeaderboardItemsDictionary = new Dictionary<string, PlayerScoreListItem>();

    /// <summary>
    /// Highscore last confirmed as sent. Starting at -1 means the first logged-in entry sends any
    /// highscore of zero or more.
    /// </summary>
    private int _sentPlayerScore = -1;
    private bool _openedFirstTime = true;
    private bool _doubleCoinsActivated = false;
    /// <summary>
    /// Shared height of the tabs and of every table row. InitView sets it once, and it is never
    /// below minRowSize.
    /// </summary>
    private int _rowHeight = 0;
    private bool _friendsLeaderboardReceived = false;
    private bool _globalLeaderboardReceived = false;

    /// <summary>
    /// minRowSize is also the reference size against which tab fonts, row fonts and avatar widths
    /// are scaled up.
    /// </summary>
    public int minRowSize = 30; 
    public int maxRowSize = 50; 
    public int maxTabsFontSize = 12;
    public int maxRowFontSize = 12;
    // Use this to set table row height and reposition tabs and connect to facebook button
    private void InitView()
    {
        // InitView runs only from the first OnEnterState. Because of that, the font scaling below,
        // which grows from the current size, is applied once instead of compounding.
        friendsLeaderboardTableView.dataSource = this;
        globalLeaderboardTableView.dataSource = this;

        // Don't use transform.localPosition! It's scale-dependant
        RectTransform dialog_t = transform.Find("Dialog").GetComponent<RectTransform>();
        RectTransform table_t = dialog_t.Find("Table").GetComponent<RectTransform>();

        // Count game screen height: 
        // 1    y bottom corner:                dialog_t.offsetMin.y
        // 2    y top corner:                   dialog_t.offsetMax.y
        int game_screen_height = Screen.height * 384 / Screen.width;    // 384 - portrait mode game screen height
        // Table height is the screen height in layout units plus the dialog's top and bottom
        // offsets, less the table's own insets. Example: a 1080 by 1920 screen gives 1920 * 384 /
        // 1080 = 682 in integer arithmetic.
        float table_height = game_screen_height + dialog_t.offsetMax.y - dialog_t.offsetMin.y - (table_t.offsetMin.y - table_t.offsetMax.y);

        // Six rows fit the table, so a 240-unit table gives 40. Heights above minRowSize are
        // capped at maxRowSize and trigger the resizing below; anything else falls back to
        // minRowSize and leaves the prefab layout unchanged.
        _rowHeight = (int) (table_height / 6);
        if (_rowHeight > minRowSize)
        {
            if (_rowHeight > maxRowSize) { _rowHeight = maxRowSize; }

            RectTransform tabs_t = table_t.Find("Tabs").GetComponent<RectTransform>();
            RectTransform content_t = table_t.Find("Content").GetComponent<RectTransform>();

            // Set Tabs height
            tabs_t.sizeDelta = new Vector2(tabs_t.sizeDelta.x, _rowHeight);
            // Content starts one row below the top so it sits under the tabs.
            content_t.offsetMax = new Vector2(content_t.offsetMax.x, -_rowHeight);
            // Set Connect Facebook height
            RectTransform button_t = connectToFacebookButton.GetComponent<RectTransform>();
            // With offsetMax changing sizeDelta changes too!
            Vector2 size = button_t.sizeDelta;
            // Moves the button's top edge 2 units below the tabs. Restoring sizeDelta afterwards
            // keeps the button's original size.
            button_t.offsetMax = new Vector2(button_t.offsetMax.x, -_rowHeight - 2);
            button_t.sizeDelta = size;

            // Increase tab title font size depending on normal 
            foreach (TMPro.TMP_Text text in tabs_t.GetComponentsInChildren<TMPro.TMP_Text>(true))      //true - takes inactive (hidden) (not deallocated) to
            {
                // Scales each tab font by row height over minRowSize, capped at maxTabsFontSize: a
                // size 10 font with 40-unit rows gives 13.3, capped to 12. Inactive tab texts are
                // included so hidden tabs match when shown.
                int font_size = (int) (Mathf.Min(_rowHeight * (float) text.fontSize / minRowSize, maxTabsFontSize));
                if (text.fontSize != font_size) { text.fontSize = font_size; }
            }
        }
        else { _rowHeight = minRowSize; }
        // Places the waiting indicators half a row below their anchor.
        waitingFriendsTransform.anchoredPosition = Vector3.down * _rowHeight / 2;
        waitingGlobalTransform.anchoredPosition = Vector3.down * _rowHeight / 2;

        // Show Ad if needed
        Engine.inst.adManager.BattleFinished();

        // After a battle, either the news banner or an interstitial ad is offered, not both.
        BannerInfo bannerInfo = Engine.inst.gameController.bannerInfo;
        if (bannerInfo.needShow)
        {
            GameObject.Find("UIController").GetComponent<UIController>().ShowNewsBanner();
        }
        else
        {
            Engine.inst.adManager.ShowInterstitialIfNeeded();
        }
    }

    public override void OnEnterState(ScreenState currentState, ScreenState fromState)
    {
        // The first entry does the one-time layout, slide-in and count-up; later entries show the
        // final values at once.
        if (_openedFirstTime)
        {
            _openedFirstTime = false;

	        InitView();

            var dialog_size = transform.parent.GetComponent<RectTransform>().rect.size;
            foreach (var gameObject in currentState.gameObjects)
            {
                RectTransform rect = gameObject.GetComponent<RectTransform>();
                Vector2 pos = rect.anchoredPosition;

                // Each screen object starts one parent height above its place and tweens back down
                // in 0.2 seconds.
                rect.anchoredPosition = new Vector2(pos.x, pos.y + dialog_size.y);
                LeanTween.moveY(rect, pos.y, 0.2f);
            }

            scoreLabel.text = "0";
            coinsLabel.text = "0";

            // The labels count up only for positive values; a zero score or zero coins stays at
            // the 0 set above.
            if (player.score > 0)
            {
                float duration = Mathf.Min(player.score / textTweeenSpeed, textTweenMaxDuration);
                LeanTween.value(scoreLabel.gameObject, (float value_) => 
                {
                    scoreLabel.text = Mathf.RoundToInt(value_).ToString();
                }, 0, player.score, duration);
            }

            if (player.coins > 0)
            {
                float duration = Mathf.Min(player.coins / textTweeenSpeed, textTweenMaxDuration);
                LeanTween.value(coinsLabel.gameObject, (float value_) =>
                {
                    coinsLabel.text = Mathf.RoundToInt(value_).ToString();
                }, 0, player.coins, duration);
            }
            else
            {
                // With no coins to double, doubling is marked used, so the button is disabled and
                // its border does not pulse.
                _doubleCoinsActivated = true;
            }
        }
        else
        {
            scoreLabel.text = player.score.ToString();
            // Once doubled, the label shows twice the battle's coins, matching the doubled
            // count-up in OnShowRewardComplete.
            coinsLabel.text = (player.coins * (_doubleCoinsActivated ? 2 : 1)).ToString();
        }

        doubleCoinsButton.interactable = !_doubleCoinsActivated;

        // Stops any running pulse and resets the border to transparent before deciding whether to
        // pulse again, so re-entries do not stack tweens.
        LeanTween.cancel(doubleCoinsBorder.gameObject);
        Color color = Color.white;
        color.a = 0;
        doubleCoinsBorder.color = color;
        if (!_doubleCoinsActivated)
        {
            // Pulses the border between transparent and opaque, half a second each way, while
            // doubling is still available.
            LeanTween.alpha(doubleCoinsBorder.rectTransform, 1, 0.5f).setLoopPingPong();
        }

        UpdateFacebookButton();
        UpdateFriendsLeaderboardPanel();
        UpdateGlobalLeaderboardPanel();

        // Every entry adds these listeners, and OnExitState removes them through RemoveListeners.
        Engine.inst.gameController.onScoreSentSuccess.AddListener(OnScoreSentSuccess);
        Engine.inst.gameController.onScoreSentFailed.AddListener(OnScoreSentFailed);

        Engine.inst.gameController.onGlobalLeaderboardReceiveSuccess.AddListener(onGlobalLeaderboardReceiveSuccess);
        Engine.inst.gameController.onGlobalLeaderboardReceiveFailed.AddListener(onGlobalLeaderboardReceiveFailed);

        Engine.inst.gameController.onFriendsLeaderboardReceiveSuccess.AddListener(onFriendsLeaderboardReceiveSuccess);
        Engine.inst.gameController.onFriendsLeaderboardReceiveFailed.AddListener(onFriendsLeaderboardReceiveFailed);

        if (!_globalLeaderboardReceived)
        {
            waitingGlobalTransform.gameObject.SetActive(true);
        }

        // When logged in with a highscore above the last one sent, the score is sent first, and
        // OnScoreSentSuccess then requests the global leaderboard. Otherwise each leaderboard not
        // yet received is requested now; the friends list is requested only when logged in.
        if (Engine.inst.gameController.IsLoggedWithFacebook && Engine.inst.playerDataManager.highscore > _sentPlayerScore)
        {
            waitingFriendsTransform.gameObject.SetActive(true);

            SendPlayerScore();
        }
        else
        {
            if (Engine.inst.gameController.IsLoggedWithFacebook && !_friendsLeaderboardReceived)
            {
                waitingFriendsTransform.gameObject.SetActive(true);
                
                RequestFriendsLeaderboard();
            }

            if (!_globalLeaderboardReceived)
            {
                RequestGlobalLeaderboard();
            }
        }

        // The screenshot is reassigned only when the game controller holds a different texture.
        // The player crop is applied only when that texture exists.
        if (this.photoImage.texture != Engine.inst.gameController.screenshot)
        {
            this.photoImage.texture = Engine.inst.gameController.screenshot;
            if (this.photoImage.texture != null)
            {
                this.photoImage.uvRect = Engine.inst.gameController.screenshotPlayerRect;
            }
        }

        UpdateButtonsBadges();

        Engine.inst.gameController.onAvatarLoaded.AddListener(OnAvatarLoaded);
    }

    void UpdateFacebookButton()
    {
        bool showFBButton = !Engine.inst.gameController.IsLoggedWithFacebook;

        connectToFacebookButton.SetActive(showFBButton);
    }

    /// <summary>
    /// Counts upgradable boosters and unbought skins whose cost fits the current coin balance, each
    /// checked alone: with 100 coins and two boosters costing 60, the badge shows 2. A badge's
    /// parent is hidden at count 0, and then its text is left as it was.
    /// </summary>
    public void UpdateButtonsBadges()
    {
        int boostersCount = 0;
        int coins = Engine.inst.playerDataManager.coins;
        foreach (Booster booster in Engine.inst.playerDataManager.boosters)
        {
            if(booster.canUpgrade && booster.boosterCost <= coins)
            {
                boostersCount++;
            }
        }

        int skinCount = 0;
        foreach (SkinInfo skin in player.skinsInfo)
        {
            if(!skin.bought && skin.cost <= coins)
            {
                skinCount++;
            }
        }

        boostsBadgeText.transform.parent.gameObject.SetActive(boostersCount > 0);
        heroBadgeText.transform.parent.gameObject.SetActive(skinCount > 0);

        if(boostersCount > 0)
        {
            boostsBadgeText.text = boostersCount.ToString();
        }

        if(skinCount > 0)
        {
            heroBadgeText.text = skinCount.ToString();
        }
    }

    /// <summary>
    /// Invoke and CancelInvoke call these three wrappers by name string. Renaming one breaks its
    /// 5-second retry without a compile error.
    /// </summary>
    void RequestFriendsLeaderboard()
    {
        Engine.inst.gameController.RequestFriendsLeaderboard();
    }

    void RequestGlobalLeaderboard()
    {
        Engine.inst.gameController.RequestGlobalLeaderboard();
    }

    void SendPlayerScore()
    {
        Engine.inst.gameController.SendPlayerScore();
    }

    void onGlobalLeaderboardReceiveSuccess()
    {
        // Once the global list is marked received, later entries neither show its indicator nor
        // request it again.
        _globalLeaderboardReceived = true;

        waitingGlobalTransform.gameObject.SetActive(false);

        UpdateGlobalLeaderboardPanel();
    }

    void onGlobalLeaderboardReceiveFailed()
    {
        // Retries after 5 seconds, and again after each failure, until OnExitState cancels pending
        // calls.
        Invoke("RequestGlobalLeaderboard", 5f);
    }

    void onFriendsLeaderboardReceiveSuccess()
    {
        waitingFriendsTransform.gameObject.SetActive(false);

        UpdateFriendsLeaderboardPanel();

        // With this flag set, later entries skip requesting the friends list.
        _friendsLeaderboardReceived = true;
    }

    void onFriendsLeaderboardReceiveFailed()
    {
        Invoke("RequestFriendsLeaderboard", 5f);
    }

    void RemoveListeners()
    {
        Engine engine = Engine.inst;
        // OnExitState and OnDestroy both call this method. Removing a listener that is not
        // registered does nothing for a UnityEvent, and the null check skips removal when no
        // Engine instance exists.
        if(engine != null)
        {
            engine.gameController.onScoreSentSuccess.RemoveListener(OnScoreSentSuccess);
            engine.gameController.onScoreSentFailed.RemoveListener(OnScoreSentFailed);

            engine.gameController.onGlobalLeaderboardReceiveSuccess.RemoveListener(onGlobalLeaderboardReceiveSuccess);
            engine.gameController.onGlobalLeaderboardReceiveFailed.RemoveListener(onGlobalLeaderboardReceiveFailed);

            engine.gameController.onFriendsLeaderboardReceiveSuccess.RemoveListener(onFriendsLeaderboardReceiveSuccess);
            engine.gameController.onFriendsLeaderboardReceiveFailed.RemoveListener(onFriendsLeaderboardReceiveFailed);

            // The authorization listener is added on the Facebook button click and removed when
            // authorization completes, or here.
            engine.gameController.onAuthorizationComplete.RemoveListener(onAuthorizationComplete);
            engine.gameController.onAvatarLoaded.RemoveListener(OnAvatarLoaded);
        }
    }

    void OnDestroy()
    {
        RemoveListeners();
    }

    void onAuthorizationComplete()
    {
        GameObject.Find("UIController").GetComponent<UIController>().HideLoadingPanel();
        // One-shot listener: a later click adds it again, so it never runs twice.
        Engine.inst.gameController.onAuthorizationComplete.RemoveListener(onAuthorizationComplete);

        // A successful login shows both waiting indicators and sends the score; OnScoreSentSuccess
        // then refreshes the global table.
        if (Engine.inst.gameController.IsLoggedWithFacebook)
        {
            waitingFriendsTransform.gameObject.SetActive(true);
            waitingGlobalTransform.gameObject.SetActive(true);

            SendPlayerScore();
        }

        // Hides the connect button once logged in, or keeps it shown when not logged in.
        UpdateFacebookButton();
    }

    void OnScoreSentSuccess()
    {
        // Records the highscore value sent, so later entries resend only when it increases, and
        // refreshes the global table that now holds it.
        _sentPlayerScore = Engine.inst.playerDataManager.highscore;
        RequestGlobalLeaderboard();
    }

    void OnScoreSentFailed()
    {
        // Retries the send every 5 seconds until it succeeds or OnExitState cancels it.
        Invoke("SendPlayerScore", 5f);
    }

    public override void OnExitState(ScreenState currentState)
    {
        // Stops listeners, indicators, tweens and pending retries, so nothing updates this screen
        // while it is not shown.
        RemoveListeners();
        waitingFriendsTransform.gameObject.SetActive(false);
        waitingGlobalTransform.gameObject.SetActive(false);

        LeanTween.cancel(doubleCoinsBorder.gameObject);
        LeanTween.cancel(scoreLabel.gameObject);
        LeanTween.cancel(coinsLabel.gameObject);

        CancelInvoke("SendPlayerScore");
        CancelInvoke("RequestGlobalLeaderboard");
        CancelInvoke("RequestFriendsLeaderboard");
    }

    void UpdateFriendsLeaderboardPanel()
    {
        // The player always appears in the friends table. When no entry has the player's id, a
        // copy of the list gets an extra row with the local highscore and top floor, and the game
        // controller's list stays unmodified. When not logged in, the id is null and the name is
        // Me.
        _friendsLeaderboardData = Engine.inst.gameController.friendsLeaderboard;
        
        string playerId = null;

        string playerName = "Me";
        if (Engine.inst.gameController.IsLoggedWithFacebook)
        {
            playerName = Engine.inst.playerDataManager.playerInfo.name;
            playerId = Engine.inst.playerDataManager.playerInfo.id;
        }

        bool playerFound = false;
        foreach (PlayerScore score in _friendsLeaderboardData)
        {
            if (score.id == playerId)
            {
                playerFound = true;
                break;
            }
        }

        if (!playerFound)
        {
            _friendsLeaderboardData = new List<PlayerScore>(_friendsLeaderboardData);
            PlayerScore score = new PlayerScore();
            score.id = playerId;
            score.name = playerName;
            score.score = Engine.inst.playerDataManager.highscore;
            score.topFloor = Engine.inst.playerDataManager.topFloor;
            // Rank is the list size before adding, so with three friends the player gets rank 3.
            score.rank = _friendsLeaderboardData.Count;
            _friendsLeaderboardData.Add(score);
        }

        // An inactive table is not reloaded; only its row list is updated.
        if (friendsLeaderboardTableView.gameObject.activeSelf)
        {
            friendsLeaderboardTableView.ReloadData();
        }
    }

    void UpdateGlobalLeaderboardPanel()
    {
        _globalLeaderboardData = Engine.inst.gameController.globalLeaderboard;

        if (globalLeaderboardTableView.gameObject.activeSelf)
        {
            globalLeaderboardTableView.ReloadData();
        }
    }

    public void OnConnectToFacebookButtonClick()
    {
        GameObject.Find("UIController").GetComponent<UIController>().ShowLoadingPanel();

        // The loading panel stays up until onAuthorizationComplete hides it.
        Engine.inst.gameController.onAuthorizationComplete.AddListener(onAuthorizationComplete);
        Engine.inst.gameController.StartLogin();
    }

    void OnAvatarLoaded(string id, Texture texture)
    {
        PlayerScoreListItem item;
        // An id can appear in both tables, so both dictionaries are checked. Ids with no built
        // cell are ignored.
        if(_friendsLeaderboardItemsDictionary.TryGetValue(id, out item))
        {
            item.avatarImage.texture = texture;
        }

        if (_globalLeaderboardItemsDictionary.TryGetValue(id, out item))
        {
            item.avatarImage.texture = texture;
        }
    }

    public void OnShareButtonClick()
    {
        Texture2D texture = Engine.inst.gameController.screenshot;
        // Without a screenshot there is nothing to share.
        if (!texture) return;

        Debug.Log("Convert screenshot to png bytes");
        byte[] bytes = texture.EncodeToPNG();

        Debug.Log("Write to disk");
        // A failed file write or share is logged and not rethrown, so the screen stays usable.
        try
        {
            System.IO.File.WriteAllBytes(Application.persistentDataPath + "/tap_the_tower.png", bytes);

            Debug.Log("Share screenshot");
            NativeShare.Share("My score in Tap The Tower is " + player.score + "!", Application.persistentDataPath + "/tap_the_tower.png", "http://towergame.example/", string.Empty);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public void OnDoubleCoinsButtonClick()
    {
        Debug.Log("ShowRewardedAd " + UnityEngine.Advertisements.Advertisement.gameId + " " + UnityEngine.Advertisements.Advertisement.isInitialized + " " + UnityEngine.Advertisements.Advertisement.isSupported + " ");
        // Shows the rewarded video only when it is ready. Otherwise a one-button dialog explains,
        // and the coins stay unchanged.
        if (UnityEngine.Advertisements.Advertisement.IsReady("rewardedVideo"))
        {
            var options = new UnityEngine.Advertisements.ShowOptions { resultCallback = OnShowRewardComplete };
            UnityEngine.Advertisements.Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            MessageDialog dialog = GameObject.Find("UIController").GetComponent<UIController>().messageDialog;
            dialog.ShowDialog("Double Coins", "The video can't be loaded at this moment, please try again in a little while.", new DialogButtonInfo("Ok"));
        }
    }

    private void OnShowRewardComplete(UnityEngine.Advertisements.ShowResult result)
    {
        var eventBuilder = new EventHitBuilder().SetEventCategory("AdRewards");
        MessageDialog dialog = GameObject.Find("UIController").GetComponent<UIController>().messageDialog;

        switch (result)
        {
            // A finished ad marks doubling used, hides the border and disables the button. It then
            // counts the label from the coins to double the coins after a 1-second delay, for at
            // most 2 seconds. AddDoubledCoins receives the battle's coins, and the badges refresh
            // because the balance changed.
            case UnityEngine.Advertisements.ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                _doubleCoinsActivated = true;
                Color color = Color.white;
                color.a = 0;
                doubleCoinsBorder.color = color;
                LeanTween.cancel(doubleCoinsBorder.gameObject);
                doubleCoinsButton.interactable = false;

                if (player.coins > 0)
                {
                    float duration = Mathf.Min(player.coins / textTweeenSpeed, textTweenMaxDuration);
                    LTDescr value = LeanTween.value(coinsLabel.gameObject, (float value_) =>
                    {
                        coinsLabel.text = Mathf.RoundToInt(value_).ToString();
                    }, player.coins, player.coins * 2, duration);

                    value.delay = 1;
                }

                Engine.inst.playerDataManager.AddDoubledCoins(player.coins);

                eventBuilder.SetEventAction("DoubleCoins").SetEventLabel("coins").SetEventValue(player.coins);

                UpdateButtonsBadges();

                break;

            // Skipped and failed views keep doubling available and only show a dialog.
            case UnityEngine.Advertisements.ShowResult.Skipped:
                dialog.ShowDialog("Doubling Coins Failed", "The ad was skipped before reaching the end.", new DialogButtonInfo("Ok"));
                eventBuilder.SetEventAction("SkipDoubleCoins");
                break;

            case UnityEngine.Advertisements.ShowResult.Failed:
                dialog.ShowDialog("Doubling Coins Failed", "The video can't be loaded at this moment, please try again in a little while.", new DialogButtonInfo("Ok"));
                eventBuilder.SetEventAction("FailedDoubleCoins");
                break;
        }

        // The event is logged for every result; a result outside the three cases carries only the
        // AdRewards category.
        GoogleAnalyticsV3.getInstance().LogEvent(eventBuilder);
    }

    #region ITableViewDataSource implementation
   
    public int GetNumberOfRowsForTableView(Prinovio.TableView tableView)
    {
        int playersCount = 0;
        // A table that is neither of the two gets 0 rows.
        if (tableView == friendsLeaderboardTableView)
        {
            playersCount = _friendsLeaderboardData.Count;
        }
        else if (tableView == globalLeaderboardTableView)
        {
            playersCount = _globalLeaderboardData.Count;
        }

        return playersCount;
    }

    public float GetHeightForRowInTableView(Prinovio.TableView tableView, int row)
    {
        // Every row shares the height computed by InitView.
        return _rowHeight;
    }

    public Prinovio.TableViewCell GetCellForRowInTableView(Prinovio.TableView tableView, int row)
    {
        // Any table other than the friends one reads the global list; row must be below that
        // list's count.
        PlayerScore data = tableView == friendsLeaderboardTableView ? _friendsLeaderboardData[row] : _globalLeaderboardData[row];

        PlayerScoreListItem item = tableView.GetReusableCell("PlayerScoreListItem") as PlayerScoreListItem;

        // Layout scaling runs only for newly instantiated cells; reused cells keep the sizes set
        // when they were created.
        if (item == null)
        {
            item = Instantiate(playerScoreItemPrefab);
            if (_rowHeight > minRowSize)    // Use this to set normal text font size
            {
                foreach (TMPro.TMP_Text text in item.GetComponentsInChildren<TMPro.TMP_Text>()) 
                {
                    if (text.enableAutoSizing)
                    {
                        // Uses the same proportional scaling as the tabs, applied to the auto-size
                        // maximum: 9 with 40-unit rows gives 12, capped at maxRowFontSize.
                        int font_size = (int)(Mathf.Min(_rowHeight * text.fontSizeMax / minRowSize, maxRowFontSize));
                        if (text.fontSizeMax != font_size) { text.fontSizeMax = font_size; }
                    }
                }

                RectTransform avatar_p_t = item.avatarImage.transform.parent.GetComponent<RectTransform>();
                // With offsetMax changing sizeDelta changes too!
                Vector2 size = avatar_p_t.sizeDelta;
                float prevWidth = size.x;
                // The avatar container grows with the row and stays square. A 30-wide avatar with
                // 45-unit rows becomes 45 wide, and the 15-unit growth shifts the offsetMin.x of
                // the container, the name labels and the top-floor label right by that amount.
                size.x = _rowHeight * size.x / minRowSize;
                size.y = size.x;
                avatar_p_t.offsetMin = new Vector2(avatar_p_t.offsetMin.x + (size.x - prevWidth), avatar_p_t.offsetMin.y);
                avatar_p_t.sizeDelta = size;
                // Dynamic title length dependant from avatar image
                 RectTransform name = item.titleLabel.rectTransform;
                name.offsetMin = new Vector2(name.offsetMin.x + (size.x - prevWidth), name.offsetMin.y);
                name = item.titleLabelMesh.rectTransform;
                name.offsetMin = new Vector2(name.offsetMin.x + (size.x - prevWidth), name.offsetMin.y);

                name = item.topFloorLabel.rectTransform;
                name.offsetMin = new Vector2(name.offsetMin.x + (size.x - prevWidth), name.offsetMin.y);
            }
        }

        string playerId = (Engine.inst.gameController.IsLoggedWithFacebook ? Engine.inst.playerDataManager.playerInfo.id : null);
        // The last argument flags the row as the player's own when its id matches the logged-in
        // id. When not logged in, both ids are null, so the appended Me row matches.
        item.UpdateView(row, data, data.id == playerId);
        // Rows without an id are not registered and so never receive avatars.
        if (data.id != null)
            (tableView == friendsLeaderboardTableView ? _friendsLeaderboardItemsDictionary : _globalLeaderboardItemsDictionary)[data.id] = item;

        return item;
    }
    
    #endregion
}
