/*
 * Plays the welcome screen's opening sequence on its first entry, then waits for a tap to start
 * play. The first OnEnterState starts game initialization if needed and polls until the engine
 * splash screen is done. A chain of Invoke and LeanTween callbacks then scales in the splash logo,
 * fades the splash out, reveals the content and drops the title logo. The buttons are enabled only
 * once the logo lands. A state label reads "Loading..." until initialization completes, then
 * blinks.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;


public class WelcomeScreenView : ScreenView {
    /// <summary>
    /// Timings are in seconds. With the defaults, the logo appears 0.5 s after the splash check
    /// passes and scales in over 0.5 s; the splash starts fading 2 s after the logo appears and
    /// fades over 0.5 s.
    /// </summary>
    public float agSplashLogoAppearingDelay = 0.5f;
    public float agSplashLogoAppearingDuration = 0.5f;
    public float agSplashShowingDuration = 2f;
    public float agSplashDisapearingDuration = 0.5f;

    public TextMeshProUGUI stateLabel;
    public GameObject logoGameObject;
    public GameObject logoCollider;    
    public RectTransform splashPanel;
	public RectTransform splashLogoImage;
    public ParticleSystem splashParticleSystem;

    /// <summary>
    /// -1 means no blink tween is running; stopBlinking resets the field to -1 after it cancels the
    /// tween.
    /// </summary>
    private int _blinkingTweenId = -1;
    /// <summary>
    /// Makes the splash sequence run only on the first entry into this state.
    /// </summary>
    private bool _openedFirstTime = true;

    private Camera _towerCamera;

	[SerializeField]
	private AudioSource _dropLogoAudioSource;

    private Button _button;

    [SerializeField]
    private Button _menuButton;	
    /// <summary>
    /// Counts splash polls, so the sequence starts by the third poll even if the splash still
    /// reports showing.
    /// </summary>
    private int _checkSplashTimes;

	[SerializeField]
	private AudioSource _splashLogoAppearingAudioSource;

    private Transform _handCursor;
	void Start() {
		_towerCamera = GameObject.Find("TowerCamera").GetComponent<Camera>();
        _button = GetComponent<Button>();
        // Both buttons stay disabled until the logo lands in logoDropped, so earlier taps are
        // ignored.
        _button.enabled = false;
        _menuButton.enabled = false;
        _handCursor = logoGameObject.transform.Find("HandCursor");
	}

    void CheckSplashScreenEnded()
    {
        // Polls start 1 s after entry and repeat every 0.1 s. The counter is 0, 1 and 2 at 1.0,
        // 1.1 and 1.2 s, so the sequence starts by 1.2 s at the latest, and CancelInvoke makes it
        // start only once.
        if (!Application.isShowingSplashScreen || _checkSplashTimes > 1)
        {
            CancelInvoke("CheckSplashScreenEnded");
            splashParticleSystem.Play();
            _splashLogoAppearingAudioSource.Play();
            Invoke("ShowSplashLogo", agSplashLogoAppearingDelay);
        }
        _checkSplashTimes++;
    }

	public override void OnEnterState (ScreenState currentState, ScreenState fromState) {
		if (_openedFirstTime) {
			_openedFirstTime = false;

			GameController gameController = Engine.inst.gameController;
			if (!gameController.isInitializationComplete) {
				// When initialization hasn't finished, the label refresh waits on the
				// authorization event.
				Engine.inst.gameController.onAuthorizationComplete.AddListener(onFacebookInitializationComplete);
				Engine.inst.gameController.StartInitialization();
			}

			UpdateStateLabel();
            ShowSplash();
            _checkSplashTimes = 0;
            InvokeRepeating("CheckSplashScreenEnded", 1, 0.1f);

		}
	}

	public override void OnExitState (ScreenState currentState) {
		// Hides the splash panel, so leaving the state partway through the sequence doesn't leave
		// the splash showing.
		splashPanel.gameObject.SetActive(false);
	}

	private void ShowSplash()
	{
		splashPanel.gameObject.SetActive(true);
	}

	private void ShowSplashLogo()
	{
		splashLogoImage.gameObject.SetActive(true);

		LeanTween.scale(splashLogoImage, Vector3.one, agSplashLogoAppearingDuration).onComplete = OnSplashLogoShowed;


		Invoke("HideSplash", agSplashShowingDuration);
	}

    void OnSplashLogoShowed() {
        // Pool instances are created only after the logo has scaled in. The message is broadcast
        // to this object and its children, and a receiver isn't required.
        ObjectPool.allowCreateNecessaryInstances = true;
        BroadcastMessage("CreatePoolInstances", SendMessageOptions.DontRequireReceiver);
    }

	private void HideSplash()
	{
		splashPanel.Find("Center").gameObject.SetActive(false);
        // The whole panel hierarchy fades to alpha 0; the Center child is hidden at once instead
        // of being faded.
        LeanTween.alpha(splashPanel, 0, agSplashDisapearingDuration).setRecursive(true).onComplete = OnSplashHided;
	}

	private void OnSplashHided()
	{
		transform.Find("Content").gameObject.SetActive(true);
		splashPanel.gameObject.SetActive(false);
        dropTheLogo();
	}

	private void onFacebookInitializationComplete() {
		// The handler removes itself, so the label is refreshed once per registration.
		Engine.inst.gameController.onAuthorizationComplete.RemoveListener(onFacebookInitializationComplete);
		UpdateStateLabel();
	}

	private void UpdateStateLabel() {
		GameController gameController = Engine.inst.gameController;
		bool gameControllerIsInitialized = gameController.isInitializationComplete;

        stateLabel.text = gameControllerIsInitialized ? string.Empty : "Loading...";

        // Blinking starts only once initialization is complete, and only if no blink tween is
        // already running.
        if (gameControllerIsInitialized && !LeanTween.isTweening(_blinkingTweenId)) {
			startBlinking();
		}
	}

	void dropTheLogo() {
        // The logo starts twice the main camera's orthographic size above its resting point, then
        // falls to local y 0 in 0.5 s after a 0.5 s delay.
        logoGameObject.transform.localPosition = Vector3.up * (Camera.main.orthographicSize *2);
        logoGameObject.SetActive(true);

        LeanTween.moveLocalY(logoGameObject, 0, 0.5f).setDelay(0.5f).setEase(LeanTweenType.easeInCirc).setOnComplete(logoDropped);    
	}

    void logoDropped() {
        _towerCamera.GetComponent<CameraShaker>().StartCameraShake();
		_dropLogoAudioSource.Play();
        logoCollider.SetActive(true);
        _button.enabled = true;
        _menuButton.enabled = true;
        _handCursor.gameObject.SetActive(true);


        // Sparks fire every 0.55 s of real time, for up to 1000 repeats. Tying the call to the
        // hand cursor object lets OnTapToPlayClick cancel it by cancelling that object's tweens.
        LeanTween.delayedCall(_handCursor.gameObject, 0.55f, TapSparks).setRepeat(1000).setIgnoreTimeScale(true);
    } 

    void TapSparks() {
        EffectFactory.CreateSmallSparkEffect(_handCursor.position + new Vector3(-0.2f, 0.8f));
    }

	void startBlinking() {
		// Ping-pongs the label color between its current value and white, 0.3 s each way, until
		// the tween is cancelled.
		_blinkingTweenId = LeanTween.value(stateLabel.gameObject, updateColor, stateLabel.color, Color.white, 0.3f).setLoopPingPong().id;
	}

	void stopBlinking() {
		if (LeanTween.isTweening(_blinkingTweenId)) {
			LeanTween.cancel(_blinkingTweenId);
			_blinkingTweenId = -1;
		}
	}

	void updateColor(Color c) {
		stateLabel.color = c;
	}

	public void OnTapToPlayClick() {
        CancelInvoke("CheckSplashScreenEnded");
		UIController controller = GameObject.Find("UIController").GetComponent<UIController>();
		// Logo, cursor, sparks and blinking are removed only if UIController actually switched to
		// the game; otherwise the welcome screen stays as it is.
		if (controller.OnTapToPlayClick()) {
			stopBlinking();
            logoCollider.SetActive(false);
            logoGameObject.SetActive(false);
            LeanTween.cancel(_handCursor.gameObject);
            _handCursor.gameObject.SetActive(false);
		}
	}
}
