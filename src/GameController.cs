/*
 * Drives Facebook login and server authentication for the game, and keeps friends and global
 * leaderboards, cached avatar textures and a gameplay screenshot. StartInitialization starts the
 * Facebook SDK, and StartLogin runs a chain: read permissions, then publish permissions, then a
 * /me request for the name, then a form POST to serverUrl that returns a player id and token,
 * which are stored in the PlayerDataManager. A successful login and each declined retry dialog end
 * in OnAuthorizationComplete, which sets the initialization flag and raises
 * onAuthorizationComplete. Server replies carry an "answer" list of per-command results; entries
 * the calling coroutine does not handle itself go to HandleServerAnswer, which updates special
 * offers, the global leaderboard, the news banner and ad settings. Avatars are fetched at most
 * once per id while cached, and the screenshot reuses textures created in Awake.
 */
using UnityEngine;
using Facebook.Unity;
using Facebook.MiniJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;

public class GameController : MonoBehaviour {
	/// <summary>
	/// Carries a player id and that player's avatar texture; Serializable so listeners can be wired
	/// in the Inspector.
	/// </summary>
	[System.Serializable]
	public class AvatarLoadedEvent : UnityEvent<string, Texture> {}

	private enum LoginState {
		NonAuthorized,
		AuthorizedOnFacebook,
		FbDetailsReceived,
		Complete
	}

	[HideInInspector]
	public Texture2D screenshot;
    public bool showDebugOutput;
    /// <summary>
    /// Endpoint for every form POST made here: AuthWithFacebookToken, SavePlayerScore and
    /// GetGlobalLeaderboard.
    /// </summary>
    public string serverUrl = "https://api.example/api/ttt/v0.1/index.php";
	[HideInInspector]
	public Rect screenshotPlayerRect;
	public UnityEvent onAuthorizationComplete = new UnityEvent();
	public UnityEvent onScoreSentSuccess = new UnityEvent();
	public UnityEvent onScoreSentFailed = new UnityEvent();
	public UnityEvent onGlobalLeaderboardReceiveSuccess = new UnityEvent();
	public UnityEvent onGlobalLeaderboardReceiveFailed = new UnityEvent();
	public UnityEvent onFriendsLeaderboardReceiveSuccess = new UnityEvent();
	public UnityEvent onFriendsLeaderboardReceiveFailed = new UnityEvent();
	public AvatarLoadedEvent onAvatarLoaded = new AvatarLoadedEvent();

	/// <summary>
	/// Avatars already downloaded, keyed by user id.
	/// </summary>
	private Dictionary<string, Texture> _facebookAvatars = new Dictionary<string, Texture>();
    private RenderTexture _screenshotRenderTexture;
    public Texture2D defaultAvatarTexture;
	/// <summary>
	/// Ids whose picture requests are in flight, so repeated leaderboard entries do not start
	/// duplicate requests.
	/// </summary>
	private List<string> _loadingAvatars = new List<string>();
	/// <summary>
	/// Ids whose picture is a silhouette; they are never requested again, so
	/// GetFacebookAvatarTexture returns the default for them.
	/// </summary>
	private List<string> _silhouetteAvatars = new List<string>();

	/// <summary>
	/// Becomes true on the first OnAuthorizationComplete and is not reset in this class.
	/// </summary>
	private bool _isInitializationComplete = false;
    public bool isInitializationComplete { get { return _isInitializationComplete; } }
	/// <summary>
	/// Taken from the same GameObject in Awake; holds playerInfo, highscore, topFloor and the coin
	/// products.
	/// </summary>
	private PlayerDataManager _playerDataManger;
	/// <summary>
	/// Name from the /me request, sent to the server during authentication.
	/// </summary>
	private string _playerName;

	public BannerInfo bannerInfo = new BannerInfo();

    /// <summary>
    /// Rebuilt on each successful friends request and cleared on Logout.
    /// </summary>
    private List<PlayerScore> _friendsLeaderboard = new List<PlayerScore>();
    public List<PlayerScore> friendsLeaderboard { get { return _friendsLeaderboard; } }

    private List<PlayerScore> _globalLeaderboard = new List<PlayerScore>();
    public List<PlayerScore> globalLeaderboard { get { return _globalLeaderboard; } }

    /// <summary>
    /// Needs the SDK login, both score permissions and a server-issued playerInfo; in this class
    /// playerInfo is set only by a successful AuthOnServer and cleared by Logout.
    /// </summary>
    public bool IsLoggedWithFacebook {
        get { 
            return FB.IsLoggedIn && _playerDataManger.playerInfo != null && HasScorePermissions;
        }
    }

    /// <summary>
    /// Reads CurrentAccessToken only after FB.IsLoggedIn is true; when logged out it returns false
    /// without touching the token.
    /// </summary>
    private bool HasScorePermissions {
        get {
            if (FB.IsLoggedIn) {
                IEnumerable<string> perms = AccessToken.CurrentAccessToken.Permissions;
                return perms.Contains("publish_actions") && perms.Contains("user_friends");
            }
            return false;
        }
    }

	// unity methods

	private void Awake() {
		// A PlayerDataManager must sit on the same GameObject. Both textures are sized once, from
		// the screen size at Awake; the render texture has a 16-bit depth buffer for the camera
		// renders.
		_playerDataManger = GetComponent<PlayerDataManager>();
		screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
		_screenshotRenderTexture = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
	}

	// public methods

	public void StartInitialization() {
        if (showDebugOutput) Debug.Log("GameController::StartInitialization");
        if (!FB.IsInitialized) {
            FB.Init(InitCallback, OnHideUnity);
        } else {
            OnFacebookInitialized();
        }
	}

    /// <summary>
    /// Picks the first missing step. No login or no user_friends restarts the read login; missing
    /// publish_actions asks only for that; otherwise only /me and server auth run again. The ||
    /// short-circuit keeps CurrentAccessToken from being read while logged out.
    /// </summary>
    public void StartLogin() {
        if (showDebugOutput) Debug.Log("StartLogin");
        if (!FB.IsLoggedIn || !AccessToken.CurrentAccessToken.Permissions.Contains("user_friends")) {
            StartFacebookLogin();
        } else if (!HasScorePermissions) {
            LoginWithPublishPermissions();
        } else {
            GetMeInfo();
        }
    }

	/// <summary>
	/// playerInfo is cleared first so IsLoggedWithFacebook turns false; the global leaderboard and
	/// avatar caches are kept.
	/// </summary>
	public void Logout() {
		_playerDataManger.playerInfo = null;
		FB.LogOut();
        _friendsLeaderboard.Clear();
	}

	// private methods

    private void OnHideUnity (bool isGameShown) {
        if (!isGameShown) {
            Time.timeScale = 0;
        } else {
            Time.timeScale = 1;
        }
    }

    /// <summary>
    /// After a fresh Init the automatic login runs hidden, so failures end silently instead of
    /// showing dialogs. If Init failed, completion is still reported so the game can go on without
    /// Facebook.
    /// </summary>
    void InitCallback ()
    {
        if (showDebugOutput) Debug.Log("GameController::InitCallback");
        if (FB.IsInitialized) {
            OnFacebookInitialized(true);
        } else {
            OnAuthorizationComplete();
        }
    }

    /// <summary>
    /// The flag is set before the event fires, so listeners already see isInitializationComplete as
    /// true. The event fires on every call.
    /// </summary>
    private void OnAuthorizationComplete() {
        if (showDebugOutput) Debug.Log("GameController::OnAuthorizationComplete");
        if (!_isInitializationComplete) {
            _isInitializationComplete = true;
        }
        onAuthorizationComplete.Invoke();
    }

    /// <summary>
    /// Continues to /me only when the existing token already holds both score permissions;
    /// otherwise the player stays logged out until StartLogin.
    /// </summary>
    private void OnFacebookInitialized(bool hidden_login_ = false) {
        if (showDebugOutput) Debug.Log("GameController::OnFacebookInitialized");
		
        FB.ActivateApp();
        if (HasScorePermissions) {
            OnFacebookLoginSuccess(hidden_login_);
        } else {
            OnAuthorizationComplete();
        }
    }

    private void OnFacebookLoginSuccess(bool hidden_login_ = false) {
        if (showDebugOutput) Debug.Log("FacebookManager: OnFacebookLoginSuccess");
        GetMeInfo(hidden_login_);
    }

    /// <summary>
    /// The name goes straight into _playerName through TryGetValue. Hidden logins end silently on
    /// failure; visible ones offer a retry that keeps the same hidden flag.
    /// </summary>
    private void GetMeInfo(bool hidden_login_ = false) {
        FB.API("/me", HttpMethod.GET, delegate(IGraphResult result) {
            if (result.ResultDictionary != null &&
				result.ResultDictionary.TryGetValue("name", out _playerName)) {
                StartAuthOnServer(hidden_login_); 
            } else if (hidden_login_) {
                OnAuthorizationComplete();
            } else {
                // Requires a GameObject named "UIController" in the scene; it is looked up on each
                // failure.
                UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
                ui_controller.messageDialog.ShowDialog(
                    "Authorization failed",
                    "Do you want to retry?",
                    new DialogButtonInfo("No", delegate {
                        ui_controller.messageDialog.HideDialog();
                        OnAuthorizationComplete();
                    }),
                    new DialogButtonInfo("Yes", delegate {
                        ui_controller.messageDialog.HideDialog();
                        GetMeInfo(hidden_login_);
                    }));
            }
		});
	}

    /// <summary>
    /// Lets SDK callbacks and dialog delegates start the AuthOnServer coroutine.
    /// </summary>
    private void StartAuthOnServer(bool hidden_login_ = false) {
        StartCoroutine(AuthOnServer(hidden_login_));
    }

    /// <summary>
    /// The result arrives in AuthCallback, which checks which of these permissions were granted.
    /// </summary>
    private void StartFacebookLogin() {
        var perms = new List<string> { "public_profile", "email", "user_friends" };
        FB.LogInWithReadPermissions(perms, AuthCallback);
    }

	/// <summary>
	/// Three outcomes when logged in: no user_friends shows a retry dialog, no publish_actions asks
	/// for it, both present goes on to /me. A failed or cancelled login shows a retry dialog that
	/// restarts the read login.
	/// </summary>
	private void AuthCallback (ILoginResult result) {
        if (FB.IsLoggedIn) {
            if (showDebugOutput) Debug.Log("Call LogInWithPublishPermissions");
            var permissions = AccessToken.CurrentAccessToken.Permissions;
            if (!permissions.Contains("user_friends")) {
				UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
				ui_controller.messageDialog.ShowDialog(
					"Authorization failed",
					"You should give permissions to play with friends! Do you want to retry?",
					new DialogButtonInfo("No", delegate {
						ui_controller.messageDialog.HideDialog();
						OnAuthorizationComplete();
					}),
					new DialogButtonInfo("Yes", delegate {
						ui_controller.messageDialog.HideDialog();
                        StartFacebookLogin();
					}));
            } else if (!permissions.Contains("publish_actions")) {
                // Invoke finds the method by name after three seconds, so renaming
                // LoginWithPublishPermissions breaks this call without a compile error.
                Invoke("LoginWithPublishPermissions", 3);    
            } else {
                OnFacebookLoginSuccess();
            }
        } else {
            UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
            ui_controller.messageDialog.ShowDialog(
                "Authorization failed",
                "Do you want to retry?",
                new DialogButtonInfo("No", delegate {
                    ui_controller.messageDialog.HideDialog();
                    OnAuthorizationComplete();
                }),
                new DialogButtonInfo("Yes", delegate {
                    ui_controller.messageDialog.HideDialog();
                    StartFacebookLogin();
                }));
        }
	}

    /// <summary>
    /// The result arrives in OnLoginWithPublishAction.
    /// </summary>
    private void LoginWithPublishPermissions() {
        var perms = new List<string> { "publish_actions" };
        FB.LogInWithPublishPermissions(perms, OnLoginWithPublishAction);
    }

    /// <summary>
    /// A declined permission offers a retry of this publish step only; a granted one continues to
    /// /me and server auth with dialogs enabled.
    /// </summary>
    private void OnLoginWithPublishAction(ILoginResult result) {
        if (showDebugOutput) Debug.Log ("OnLoginWithPublishAction");
        var permissions = AccessToken.CurrentAccessToken.Permissions;
        if (!permissions.Contains("publish_actions")) {
			UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
			ui_controller.messageDialog.ShowDialog(
				"Authorization failed",
				"You should give permission to publish score to your friends! Do you want to retry?",
				new DialogButtonInfo("No", delegate {
					ui_controller.messageDialog.HideDialog();
					OnAuthorizationComplete();
				}),
				new DialogButtonInfo("Yes", delegate {
					ui_controller.messageDialog.HideDialog();
                    LoginWithPublishPermissions();
				}));
        } else {
            OnFacebookLoginSuccess();
        }
    }

    /// <summary>
    /// Sends the SDK token and name, then waits for the request. The reply is expected as
    /// {"answer": [{"command", "data": {"errors", "result"}}]}, and its entries are handled in
    /// order, with entries for other commands passed to HandleServerAnswer.
    /// </summary>
    private IEnumerator AuthOnServer(bool hidden_login_ = false) {
        WWWForm form = new WWWForm();

		AccessToken aToken = AccessToken.CurrentAccessToken;
		form.AddField("command", "AuthWithFacebookToken");
		form.AddField("fb_token", aToken.TokenString);
		form.AddField("name", _playerName);

		WWW request = new WWW(serverUrl, form);
		yield return request;

        Dictionary<string, object> response = null;
		if (string.IsNullOrEmpty(request.error)) {
			response = Facebook.MiniJSON.Json.Deserialize(request.text) as Dictionary<string, object>;
        }

        // Null when the request failed, the body is not a JSON object, or it has no "answer" list.
        List<object> commands_answer = response != null && response.ContainsKey("answer") ? response["answer"] as List<object>
            : null;
        if (commands_answer != null) {
            foreach (Dictionary<string,object> command_answer in commands_answer) {
                if (command_answer["command"] as string == "AuthWithFacebookToken") {
                    Dictionary<string, object> data = command_answer["data"] as Dictionary<string, object>;
                    List<object> command_errors = data["errors"] as List<object>;
                    // An empty errors list means success; result then holds id, name, token, score
                    // and top_floor.
                    if (command_errors.Count == 0) {
                        Dictionary<string, object> command_result = data["result"] as Dictionary<string, object>;
                        _playerDataManger.playerInfo = new PlayerInfo(
                            command_result["id"] as string,
                            command_result["name"] as string,
                            command_result["token"] as string
                        );
						// Local and server values merge by keeping the larger. A value that fails
						// to parse becomes 0 and never lowers the local one. Example: local 120
						// and server "95" keep 120; server "150" sets 150.
						int highscore;
						int.TryParse(command_result["score"].ToString(), out highscore);
						if (highscore > _playerDataManger.highscore) _playerDataManger.highscore = highscore;

						int top_floor;
						int.TryParse(command_result["top_floor"].ToString(), out top_floor);
						if (top_floor > _playerDataManger.topFloor) _playerDataManger.topFloor = top_floor;

                        Debug.Log("Auth on server success.");
                        // playerInfo is now set, so IsLoggedWithFacebook can be true and both
                        // uploads proceed with the merged local values.
                        RequestFriendsLeaderboard();
                        StartCoroutine(SendPlayerScoreToServer());
                        OnAuthorizationComplete();
                    } else {
                        // On server errors the SDK session is closed as well, so
                        // IsLoggedWithFacebook stays false.
                        FB.LogOut();
                        OnAuthorizationComplete();
                    }
                } else {
                    HandleServerAnswer(command_answer);
                }
            }
        } else if (hidden_login_) {
            FB.LogOut();
            OnAuthorizationComplete();
        } else {
			UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
			ui_controller.messageDialog.ShowDialog(
				"Failed connect to server",
				"Do you want to try again?",
				new DialogButtonInfo("No", delegate {
					ui_controller.messageDialog.HideDialog();
                    FB.LogOut();
					OnAuthorizationComplete();
				}),
				new DialogButtonInfo("Yes", delegate {
					ui_controller.messageDialog.HideDialog();
                    StartAuthOnServer();
				}));
        }
    }

    /// <summary>
    /// Dispatches one answer entry by its command name; names other than the three handled here are
    /// ignored.
    /// </summary>
    private void HandleServerAnswer(Dictionary<string,object> command_answer) {
        // All products are first reset to non-special, so offers missing from the reply end. An
        // entry marks its product special only if the product exists, coins parses into
        // specialCount and end parses to a positive number of seconds. Example: end 3600 gives
        // endTime one hour after now. When coins parses but end does not, specialCount is still
        // overwritten while isSpecial stays false.
        if (command_answer["command"] as string == "GetSpecialOffer") {
            Dictionary<string, object> data = command_answer["data"] as Dictionary<string, object>;
            List<object> command_errors = data["errors"] as List<object>;
            if (command_errors.Count == 0) {
                List<object> command_result = data["result"] as List<object>;
                foreach (KeyValuePair<string, CoinsProduct> product_pair in _playerDataManger.coinsProducts) {
                    product_pair.Value.isSpecial = false;
                }
                foreach (Dictionary<string,object> special_product in command_result) {
                    CoinsProduct product = _playerDataManger.GetCoinsProductById("" + special_product["product_id"].ToString());
                    int end = 0;
                    if (product != null && int.TryParse(special_product["coins"].ToString(), out product.specialCount) && int.TryParse(special_product["end"].ToString(), out end) && end > 0) {
                        product.isSpecial = true;
                        product.endTime = System.DateTime.Now.AddSeconds(end);
                    }
                }
            }
        } else if (command_answer["command"] as string == "GetGlobalLeaderboard") {
            Dictionary<string, object> data = command_answer["data"] as Dictionary<string, object>;
            List<object> command_errors = data["errors"] as List<object>;
            if (command_errors.Count == 0) {
                Dictionary<string, object> command_result = data["result"] as Dictionary<string, object>;
                List<object> leaderboard = command_result["leaderboard"] as List<object>;

                _globalLeaderboard.Clear();
                foreach (Dictionary<string, object> item in leaderboard) {
                    PlayerScore player_info = new PlayerScore();
                    player_info.id = item["id"] as string;
                    player_info.name = item["name"] as string;

                    int score;
                    int.TryParse(item["score"].ToString(), out score); 
                    player_info.score = score;

                    int top_floor;
                    int.TryParse(item["top_floor"].ToString(), out top_floor); 
                    player_info.topFloor = top_floor;

                    int rank;
                    int.TryParse(item["rank"].ToString(), out rank); 
                    player_info.rank = rank;

                    _globalLeaderboard.Add(player_info);

                    LoadAvatarForPlayerWithId(player_info.id);
                }
                onGlobalLeaderboardReceiveSuccess.Invoke();
            } else {
                if ((string)command_errors[0] == "error_invalid_token") {
                    Debug.Log("Auth on server error: invalid token");
                    onGlobalLeaderboardReceiveFailed.Invoke();
                }
            }
        } else if (command_answer["command"] as string == "GetServiceInfo") {
            Dictionary<string, object> result = command_answer["data"] as Dictionary<string, object>;
            if (result != null && result.ContainsKey("result")) {
                result = result["result"] as Dictionary<string, object>;
                if (result != null) {
                    if (result.ContainsKey("news")) {
                        Dictionary<string, object> news = result["news"] as Dictionary<string, object>;
                        string new_id = news["id"].ToString();
                        if (bannerInfo.id != new_id) {
                            bannerInfo.id = new_id;
                            if (new_id != null) {
                                bannerInfo.image = (SpriteResolver.scaleFactor == 2f && news.ContainsKey("image_ipadhd"))
                                    ? news["image_ipadhd"].ToString() : news["image"].ToString();
                                bannerInfo.url = news.ContainsKey("url") ? news["url"].ToString() : null;
                                bannerInfo.showed = PlayerPrefs.GetString("showed_banner") == new_id;
                                bannerInfo.texture = null;
                                StartCoroutine(LoadNewsImage());
                            }
                        }
                    }
                    // These values must be integer strings; int.Parse throws otherwise, ending
                    // this handler before any later fields are read.
                    if (result.ContainsKey("ad_settings")) {
                        Dictionary<string, object> ad_settings = result["ad_settings"] as Dictionary<string, object>;
                        AdManager adm = Engine.inst.adManager;
                        adm.minBattlesCountBetweenAds = int.Parse(ad_settings["min_battles_count"].ToString());
                        adm.maxBattlesCountBetweenAds = int.Parse(ad_settings["max_battles_count"].ToString());
                        adm.minutesBetweenAds = int.Parse(ad_settings["minutes_delay"].ToString());
                    }
                }
            }
        }
    }

    /// <summary>
    /// bannerInfo.texture stays null while the image downloads.
    /// </summary>
    private IEnumerator LoadNewsImage() {
        WWW www = new WWW(bannerInfo.image);
        yield return www;
        bannerInfo.texture = www.texture;
    }

	/// <summary>
	/// Packs highscore and topFloor into one Graph score as highscore * 10000 + topFloor; example:
	/// 57 and 12 give 570012, decoded below by / 10000 and % 10000. The packing is exact only while
	/// topFloor is below 10000 and the product fits in an int. Returns true when the requests
	/// started; results arrive through the friends leaderboard events.
	/// </summary>
	public bool RequestFriendsLeaderboard() {
        if (showDebugOutput) Debug.Log("FacebookManager: RequestPlayersScore");
		if (IsLoggedWithFacebook) {
			int user_score = _playerDataManger.highscore * 10000 + _playerDataManger.topFloor;
			Dictionary<string, string> score_dict = new Dictionary<string, string>(){ {"score", user_score.ToString()} };

			// The app scores are read only after the player's own score post succeeds, so the
			// fresh value is in the list.
			FB.API("/me/scores", HttpMethod.POST, delegate(IGraphResult send_result) {
                if (!string.IsNullOrEmpty(send_result.Error)) {
                    onFriendsLeaderboardReceiveFailed.Invoke();
                } else {
    				FB.API(string.Format("/{0}/scores", FB.AppId), HttpMethod.GET, delegate(IGraphResult result) {
    					List<object> list = null;
    					if (result.ResultDictionary != null &&
    						result.ResultDictionary.TryGetValue("data", out list)) {
    						_friendsLeaderboard.Clear();
    						// rank counts every entry in the reply, including those without
    						// "user", so it is the zero-based position in the server's order.
    						int rank = 0;
                            int min_size = 10;
    						foreach (Dictionary<string, object> item in list) {
    							Dictionary<string, object> user_info = null;
    							if (item.TryGetValue("user", out user_info)) {
    								PlayerScore player_info = new PlayerScore();
    								player_info.rank = rank;
    								// The id is written straight into the PlayerScore field.
    								user_info.TryGetValue("id", out player_info.id);

    								string name = null;
    								user_info.TryGetValue("name", out name);
    								player_info.name = name;

    								int final_score = 0;
    								// When the score does not parse, final_score is 0 and the
    								// score fields keep their defaults.
    								if (int.TryParse(item["score"].ToString(), out final_score)) {
    									player_info.score = final_score / 10000;
    									player_info.topFloor = final_score % 10000;
    								}

                                    // Once at least ten players are listed, the first zero score
                                    // stops the loop before that entry is added. Example: with ten
                                    // players already added, an eleventh entry scoring 0 ends the
                                    // list at ten.
                                    if (final_score == 0 && _friendsLeaderboard.Count >= min_size) {
                                        break;
                                    }

    								LoadAvatarForPlayerWithId(player_info.id);
    								_friendsLeaderboard.Add(player_info);
    							}
    							rank++;
    						}
                            onFriendsLeaderboardReceiveSuccess.Invoke();
    					} else {
                            onFriendsLeaderboardReceiveFailed.Invoke();
                        }
    				});
                }
			}, score_dict);
			return true;
		}
		return false;
	}

    /// <summary>
    /// Updates both the Graph score and the game server; does nothing when not logged in.
    /// </summary>
    public void SendPlayerScore() {
        if (IsLoggedWithFacebook) {
            RequestFriendsLeaderboard();
            StartCoroutine(SendPlayerScoreToServer());
        }
    }

	/// <summary>
	/// Works logged out too; id and token are sent only when logged in.
	/// </summary>
	public void RequestGlobalLeaderboard() {
        StartCoroutine(StartRequestGlobalLeaderboard());
	}

    /// <summary>
    /// Needs a non-null playerInfo, which its callers ensure through IsLoggedWithFacebook or a
    /// successful AuthOnServer. Other commands in the reply go to HandleServerAnswer.
    /// </summary>
    private IEnumerator SendPlayerScoreToServer() {
        WWWForm form = new WWWForm();

        form.AddField("command", "SavePlayerScore");

        form.AddField("id", _playerDataManger.playerInfo.id);
        form.AddField("token", _playerDataManger.playerInfo.token);
        form.AddField("score", _playerDataManger.highscore);
        form.AddField("top_floor", _playerDataManger.topFloor);

        WWW request = new WWW(serverUrl, form);
        yield return request;

        Dictionary<string, object> response = null;
        if (string.IsNullOrEmpty(request.error)) {
            response = Json.Deserialize(request.text) as Dictionary<string, object>;
        }
        List<object> commands_answer = response != null && response.ContainsKey("answer") ? response["answer"] as List<object>
            : null;
        // A failed request or an empty answer list counts as a failed send.
        if (commands_answer != null && commands_answer.Count > 0) {
            foreach (Dictionary<string,object> command_answer in commands_answer) {
                if (command_answer["command"] as string == "SavePlayerScore") {
                    Dictionary<string, object> data = command_answer["data"] as Dictionary<string, object>;
                    List<object> command_errors = data["errors"] as List<object>;
                    if (command_errors.Count == 0) {
                        onScoreSentSuccess.Invoke();
                    } else {
                        if ((string)command_errors[0] == "error_invalid_token") {
                            onScoreSentFailed.Invoke();
                            if (showDebugOutput) Debug.Log("Auth on server error: invalid token");
                        }
                    }
                } else {
                    HandleServerAnswer(command_answer);
                }
            }
        } else {
            onScoreSentFailed.Invoke();
        }
    }

	/// <summary>
	/// Every entry goes through HandleServerAnswer, which raises the leaderboard events; this
	/// coroutine raises failure only when there is no answer.
	/// </summary>
	private IEnumerator StartRequestGlobalLeaderboard() {
        WWWForm form = new WWWForm();

        form.AddField("command", "GetGlobalLeaderboard");
        if (IsLoggedWithFacebook) {
            form.AddField("id", _playerDataManger.playerInfo.id);
            form.AddField("token", _playerDataManger.playerInfo.token);
        }

        WWW request = new WWW(serverUrl, form);
        yield return request;

        Dictionary<string, object> response = null;
        if (string.IsNullOrEmpty(request.error)) {
            response = Json.Deserialize(request.text) as Dictionary<string, object>;
        }
        List<object> commands_answer = response != null && response.ContainsKey("answer") ? response["answer"] as List<object>
        : null;
        if (commands_answer != null && commands_answer.Count > 0) {
            foreach (Dictionary<string,object> command_answer in commands_answer) {
                HandleServerAnswer(command_answer);
            }
        } else {
            onGlobalLeaderboardReceiveFailed.Invoke();
        }
	}

	/// <summary>
	/// Two requests per id. The first, with redirect=false, returns JSON whose data tells whether
	/// the picture is a silhouette; the second returns the image itself, read through
	/// result.Texture. The id stays in _loadingAvatars across both. Failed or empty downloads are
	/// not cached, so a later call retries them.
	/// </summary>
	private void LoadAvatarForPlayerWithId(string id) {
		if (_facebookAvatars.ContainsKey(id) ||
			_loadingAvatars.Contains(id) || _silhouetteAvatars.Contains(id)) return;
		
		_loadingAvatars.Add(id);
		FB.API(string.Format("/{0}/picture", id), Facebook.Unity.HttpMethod.GET, delegate(IGraphResult result_first) {
			if (result_first.Error == null) {
				// проверяем, не силуэт ли
				Dictionary<string, object> result_dict;
				if (result_first.ResultDictionary.TryGetValue("data", out result_dict) &&
					result_dict.ContainsKey("is_silhouette") && (bool)result_dict["is_silhouette"]) {
					_silhouetteAvatars.Add(id);
					_loadingAvatars.Remove(id);
				} else {
					FB.API(string.Format("/{0}/picture", id), HttpMethod.GET,
						delegate(IGraphResult result) {
						_loadingAvatars.Remove(id);
						if (result.Error != null) {} 
						else {
							if (result.Texture == null) {}
							else {
								// Dictionary.Add throws on a duplicate key, and the event should
								// fire once per id.
								if (!_facebookAvatars.ContainsKey(id)) { 
									_facebookAvatars.Add(id, result.Texture);
									onAvatarLoaded.Invoke(id, result.Texture);
								}
							}
						}
                    },
                    new Dictionary<string, string>(){{"width", "128"}, {"height", "128"}}
                    );
				}
			} else {
				// Cleared on error so a later leaderboard can retry this id.
				_loadingAvatars.Remove(id);
			}
            }, new Dictionary<string, string>(){ {"width", "128"}, {"height", "128"}, {"redirect", "false"}});
	}

	/// <summary>
	/// A null id or an uncached avatar yields defaultAvatarTexture.
	/// </summary>
	public Texture GetFacebookAvatarTexture(string id) {
		Texture texture = null;
		if (id != null) _facebookAvatars.TryGetValue(id, out texture);
		return texture ?? defaultAvatarTexture;
	}

	public void MakeScreenShot() {
		StartCoroutine(TakeScreenShot());
	}

	/// <summary>
	/// The square's side equals the screen width and places the player 35% of the side above its
	/// bottom edge. Because the side is the full width, both clamps bring pos_x to 0. Example:
	/// 1080x1920 screen, player at y 900: pos_y = 900 - 378 = 522, within 1920, so the rect is (0,
	/// 0.272, 1, 0.5625).
	/// </summary>
	private IEnumerator TakeScreenShot() {
		yield return new WaitForSeconds(0.1f);

		Vector3 player_pos = GameObject.Find("Tower").GetComponent<Tower>().player.transform.position;
		int size = Screen.width;
		Vector3 screen_point = Camera.main.WorldToScreenPoint(player_pos);
		int pos_x = (int)(screen_point.x - size / 2);
		if (pos_x < 0) pos_x = 0;
		else if (pos_x + size > Screen.width) pos_x = Screen.width - size;

		int pos_y = (int)(screen_point.y - size * 0.35f);
		if (pos_y < 0) pos_y = 0;
		else if (pos_y + size > Screen.height) pos_y = Screen.height - size;

		Rect read_rect = new Rect(0, 0, Screen.width, Screen.height);
		screenshotPlayerRect = new Rect((float)pos_x / Screen.width, (float)pos_y / Screen.height,
			(float)size / Screen.width, (float)size / Screen.height);

		UIController ui_controller = GameObject.Find("UIController").GetComponent<UIController>();
		RectTransform score_parent = ui_controller.scoreTextMesh.transform.parent.GetComponent<RectTransform>();
		// Only children that were active get hidden here, so re-enabling this list restores the
		// earlier HUD state; score, highscore and logo are then shown for the capture, and score
		// and highscore get their own earlier state back.
		bool score_shown = ui_controller.scoreTextMesh.gameObject.activeSelf;
		bool highscore_shown = ui_controller.highscoreTextMesh.gameObject.activeSelf;
		List<GameObject> hided_gameobjects = new List<GameObject>();
		foreach (RectTransform ch in score_parent) {
			if (ch.gameObject.activeSelf) {
				ch.gameObject.SetActive(false);
				hided_gameobjects.Add(ch.gameObject);
			}
		}
		ui_controller.scoreTextMesh.gameObject.SetActive(true);
		ui_controller.highscoreTextMesh.gameObject.SetActive(true);
		ui_controller.screenshotLogo.SetActive(true);

        // ReadPixels reads from RenderTexture.active, so the screenshot render texture is made
        // active and both cameras render into it.
        RenderTexture currentRT = RenderTexture.active;
        RenderTexture.active = _screenshotRenderTexture;

        ui_controller.towerCamera.targetTexture = _screenshotRenderTexture;
        ui_controller.characterCamera.targetTexture = _screenshotRenderTexture;
        ui_controller.towerCamera.Render();
        ui_controller.characterCamera.Render();

		// Copies the whole frame into the CPU-side texture; the GPU copy is updated only by Apply.
		screenshot.ReadPixels(read_rect, 0, 0);

		ui_controller.screenshotLogo.SetActive(false);
		ui_controller.scoreTextMesh.gameObject.SetActive(score_shown);
		ui_controller.highscoreTextMesh.gameObject.SetActive(highscore_shown);
		foreach (GameObject go in hided_gameobjects) {
			go.SetActive(true);
		}

        // Restores the previous active render texture and sends both cameras back to the screen.
        RenderTexture.active = currentRT;
        ui_controller.towerCamera.targetTexture = null;
        ui_controller.characterCamera.targetTexture = null;

		yield return new WaitForSeconds(0.1f);
		// Uploads the read pixels so the screenshot can be displayed.
		screenshot.Apply();
	}

}
