/*
 * Shows first-run hints, counts how often each has appeared and saves those flags and counts in
 * PlayerPrefs. The one-off overlay hints (tap, jump over, swipe to kill, chaser) set timeScale to
 * zero, hide the HUD and wait in Update for a tap before resuming. The swipe-up, swipe-sideways
 * and shield hints instead animate a hand cursor with LeanTween while the game runs, each up to a
 * fixed number of times. A shared _tutorialVisible flag keeps most hints from overlapping.
 * Deserialize loads saved progress into the static fields; before it runs, they start at zero and
 * false.
 */
using TMPro;
using UnityEngine;

public class TutorialController : MonoBehaviour
{
	/// <summary>
	/// Swipe hints stop after this many showings; the shield hint uses the larger limit below.
	/// </summary>
	public const int MaxShowTimes = 3;
	public const int MaxShieldTutorialShowTimes = 5;

	public GameObject handCursorPivot;
	public GameObject handCursor;
	public GameObject arrowsEffect;

	public TMP_Text tutorialLabel;
	public GameObject overlay;

	private SpriteRenderer handCursorRenderer;

	private bool _tutorialVisible;

	public float swipeDistance = 4f;
	public float effectTime = 3f;

	/// <summary>
	/// These are static, so every instance shares them; Serialize writes them out.
	/// </summary>
	public static int swipeSideTutorialTimes = 0;
	public static int swipeUpTutorialTimes = 0;
	public static int shieldTutorialTimes = 0;
	/// <summary>
	/// Each setter writes its flag to PlayerPrefs at once, using the int that BoolToInt returns.
	/// </summary>
	public static bool tapToGoShown { get { return _tapToGoShown; } set { _tapToGoShown = value; PlayerPrefs.SetInt("TutorialTaptoGoShown", _tapToGoShown.BoolToInt()); } }
	public static bool jumpOverShown { get { return _jumpOverShown; } set { _jumpOverShown = value; PlayerPrefs.SetInt("TutorialJumpOverShown", _jumpOverShown.BoolToInt()); } }
	public static bool swipeToKillShown { get { return _swipeToKillShown; } set { _swipeToKillShown = value; PlayerPrefs.SetInt("TutorialSwipeToKillShown", _swipeToKillShown.BoolToInt()); } }
	public static bool watchOutChaserShown { get { return _watchOutChaserShown; } set { _watchOutChaserShown = value; PlayerPrefs.SetInt("TutorialWatchOutChaserShown", _watchOutChaserShown.BoolToInt()); } }

	// Tutorial images
	public GameObject HUDCanvas;
	public GameObject TapToGoImage;
	public GameObject JumpOverImage;
	public GameObject SwipeToKillImage;
	public GameObject WatchOutChaserImage;

	static bool _tapToGoShown;
	static bool _jumpOverShown;
	static bool _swipeToKillShown;
	static bool _watchOutChaserShown;

	public bool ShowTappingIfNecessary()
	{
		// Unlike the other overlay hints, this one ignores _tutorialVisible, so it can appear
		// while another hint is showing.
		if (tapToGoShown)
			return false;
		
		// The flag is saved before the hint shows, so the hint counts as seen even if the game
		// quits partway through it.
		tapToGoShown = true;
		TapToGoImage.SetActive(true);
		ShowOverlayTutorial("Tap to go ahead!");
		return true;
	}

	public bool ShowJumpOverIfNecessary()
	{
		if (jumpOverShown || _tutorialVisible)
			return false;
		
		jumpOverShown = true;
		JumpOverImage.SetActive(true);
		ShowOverlayTutorial("Swipe up to jump!");
		return true;
	}

	public bool ShowSwipeToKillIfNecessary()
	{
		if (swipeToKillShown || _tutorialVisible)
			return false;
		
		swipeToKillShown = true;
		SwipeToKillImage.SetActive(true);
		ShowOverlayTutorial("Swipe left / right\nto kill the zombies!");
		return true;
	}

	public bool ShowWatchOutChaserIfNecessary()
	{
		if (watchOutChaserShown || _tutorialVisible)
			return false;
		
		watchOutChaserShown = true;
		WatchOutChaserImage.SetActive(true);
		ShowOverlayTutorial("Watch out\nthe Chaser!");
		return true;
	}

	void ShowOverlayTutorial(string text)
	{
		// Cancels running tweens, such as a swipe hint's cursor animation, before time is stopped.
		Deactivate();
		
		_tutorialVisible = true;
		
		tutorialLabel.gameObject.SetActive(true);
		tutorialLabel.text = text;
		// The tween ignores time scale because the scale is set to zero just below. Ping-pong
		// looping keeps the label pulsing until Deactivate cancels it.
		LeanTween.scale(tutorialLabel.gameObject, new Vector3(0.98f, 0.98f, 1.0f), 0.2f)
            .setLoopPingPong()
			.setIgnoreTimeScale(true);

		HUDCanvas.SetActive(false);
		Time.timeScale = 0.0f;
		overlay.SetActive(true);

		// Any tap in the first half second of unscaled time is ignored.
		_waitForTapping = true;
		_waitForTappingDelay = 0.5f;
		// Only the counters are written here; the overlay flags were already saved by their
		// setters.
		Serialize();
	}

	void Start()
	{
		// Turns the cursor pivot to face the main camera once.
		handCursorPivot.transform.LookAt(Camera.main.transform.position, Vector3.up);
		handCursorRenderer = handCursor.GetComponent<SpriteRenderer>();
	}
	
	public void Deactivate()
	{
		LeanTween.cancel(tutorialLabel.gameObject);
		LeanTween.cancel(gameObject);
		LeanTween.cancel(handCursor);
	}

	public bool IsActive()
	{
		// Returns true only while a tween or delayed call is attached to this object, as the swipe
		// and shield hints attach them. Overlay hints tween the label instead, so they don't
		// count.
		return LeanTween.isTweening(gameObject);
	}

	public void Serialize()
	{
		PlayerPrefs.SetInt("tappingTutorialTimes", shieldTutorialTimes);
		PlayerPrefs.SetInt("swipeSideTutorialTimes", swipeSideTutorialTimes);
		PlayerPrefs.SetInt("swipeUpTutorialTimes", swipeUpTutorialTimes);
	}

	public void Deserialize()
	{
		// The shield counter uses the same key as Serialize. Missing keys read as 0, so a new
		// player starts with every count at zero.
		shieldTutorialTimes = PlayerPrefs.GetInt("tappingTutorialTimes");
		swipeSideTutorialTimes = PlayerPrefs.GetInt("swipeSideTutorialTimes");
		swipeUpTutorialTimes = PlayerPrefs.GetInt("swipeUpTutorialTimes");

		_tapToGoShown = PlayerPrefs.GetInt("TutorialTaptoGoShown").IntToBool();
		_jumpOverShown = PlayerPrefs.GetInt("TutorialJumpOverShown").IntToBool();
		_swipeToKillShown = PlayerPrefs.GetInt("TutorialSwipeToKillShown").IntToBool();
		_watchOutChaserShown = PlayerPrefs.GetInt("TutorialWatchOutChaserShown").IntToBool();
	}

	// when true then tutorial not required, when false tutorial required
	// show common tutorial (for new player) not required: 
	// - shield tutorial
	// - swipe left and right
	public bool TutorialHasBeenShown()
	{
		// All three limits must be reached. For example, shield 5, side 3 and up 2 still returns
		// false.
		return shieldTutorialTimes >= MaxShieldTutorialShowTimes &&
			swipeSideTutorialTimes >= MaxShowTimes &&
			swipeUpTutorialTimes >= MaxShowTimes;
	}

	// show required tutorial
	public bool ShowSwipeUpIfNecessary()
	{
		if (_tutorialVisible || swipeUpTutorialTimes >= MaxShowTimes)
			return false;

		_tutorialVisible = true;

		// Resets positions left over from a previous swipe hint.
		handCursor.transform.localPosition = Vector3.zero;
		arrowsEffect.transform.localPosition = Vector3.zero;

		handCursor.SetActive(true);
		arrowsEffect.SetActive(false);
		// The timeline is set as fractions of effectTime. At the default 3 s, the cursor fades in
		// over 0–0.6 s, the arrows appear at 0.42 s, the cursor moves over 0.6–0.9 s and fades out
		// over 1.2–1.8 s, and at 3 s the cursor is hidden and the flag cleared.
		LeanTween.value(handCursor, 0, 1.0f, effectTime * 0.2f).setOnUpdate(HandCursorAlphaUpdate);
		LeanTween.moveLocalY(handCursor, swipeDistance, effectTime * 0.1f).setDelay(effectTime * 0.2f);
		LeanTween.value(handCursor, 1.0f, 0, effectTime * 0.2f).setDelay(effectTime * 0.4f).setOnUpdate(HandCursorAlphaUpdate);
		LeanTween.delayedCall(gameObject, effectTime * 0.14f, ActivateArrows);
		LeanTween.delayedCall(gameObject, effectTime, () =>
		{
			_tutorialVisible = false;
			HideHandCursor();
		});

		// The hint is counted when it starts, so one cut short still uses up a showing.
		swipeUpTutorialTimes++;
		Serialize();

		return true;
	}

	public bool ShowSwipeSidewayIfNecessary(int direction)
	{
		if (_tutorialVisible || swipeSideTutorialTimes >= MaxShowTimes)
			return false;

		_tutorialVisible = true;

		handCursor.transform.localPosition = Vector3.zero;
		arrowsEffect.transform.localPosition = Vector3.zero;
		// direction sets the sign. With 1, the arrows turn to 90 degrees and the cursor moves to
		// -swipeDistance on x; -1 mirrors both.
		arrowsEffect.transform.eulerAngles = new Vector3(arrowsEffect.transform.eulerAngles.x, arrowsEffect.transform.eulerAngles.y, 90 * direction);

		handCursor.SetActive(true);
		arrowsEffect.SetActive(false);
		LeanTween.value(handCursor, 0f, 1.0f, effectTime * 0.2f).setOnUpdate(HandCursorAlphaUpdate);
		LeanTween.moveLocalX(handCursor, -swipeDistance * direction, effectTime * 0.1f).setDelay(effectTime * 0.2f);
		LeanTween.value(handCursor, 1.0f, 0f, effectTime * 0.2f).setDelay(effectTime * 0.4f).setOnUpdate(HandCursorAlphaUpdate);
		LeanTween.delayedCall(gameObject, effectTime * 0.14f, ActivateArrows);
		LeanTween.delayedCall(gameObject, effectTime, () =>
		{
			_tutorialVisible = false;
			HideHandCursor();
		});

		swipeSideTutorialTimes++;
		Serialize();

		return true;
	}

	void ActivateArrows()
	{
		arrowsEffect.SetActive(true);
	}

	void HandCursorAlphaUpdate(float value)
	{
		// Keeps the sprite's colour and replaces only its alpha.
		handCursorRenderer.color = new Color(handCursorRenderer.color.r, handCursorRenderer.color.g, handCursorRenderer.color.b, value);
	}

	void TapSparks()
	{
		EffectFactory.CreateSmallSparkEffect(handCursor.transform.position + new Vector3(-0.2f, 0.8f));
	}

	void HideHandCursor()
	{
		handCursor.SetActive(false);
	}

	public void OnTutorialOverlayClose()
	{
		// Hides the label's parent object, not just the label itself.
		tutorialLabel.transform.parent.gameObject.SetActive(false);
	}

	void HideTutorialImages()
	{
		TapToGoImage.SetActive(false);
		JumpOverImage.SetActive(false);
		SwipeToKillImage.SetActive(false);
		WatchOutChaserImage.SetActive(false);
	}

	private bool _waitForTapping;
	private float _waitForTappingDelay;
	void Update()
	{
		if (_waitForTapping)
		{
			// Uses unscaled time, because timeScale is zero while the overlay shows.
			_waitForTappingDelay -= Time.unscaledDeltaTime;
			if (_waitForTappingDelay <= 0)
			{
				_waitForTappingDelay = 0;

				// Either a left mouse press or any touch that began this frame counts as a tap.
				bool mouseButton = Input.GetMouseButtonDown(0);
				if (!mouseButton)
				{
					foreach (Touch t in Input.touches)
					{
						if (t.phase == TouchPhase.Began)
						{
							mouseButton = true;
							break;
						}
					}
				}

				if (mouseButton)
				{
					_waitForTapping = false;
					_tutorialVisible = false;
					// Time resumes 0.1 s of real time after the tap. The delayed call must ignore
					// time scale, or it would never fire while the scale is zero.
					LeanTween.delayedCall(0.1f, () => { Time.timeScale = 1.0f; }).setIgnoreTimeScale(true);
					HUDCanvas.SetActive(true);
					overlay.SetActive(false);
					HideTutorialImages();
					HideHandCursor();
					tutorialLabel.gameObject.SetActive(false);
                }
			}
		}
	}
	#region NonBlockingTutorials
	public void ShowNonBlockingTutorialShieldIfNecessary()
	{
		// The shield hint keeps the game running and, like the swipe hints, gives way to any
		// visible hint.
		if (shieldTutorialTimes >= MaxShieldTutorialShowTimes || _tutorialVisible)
			return;

		_tutorialVisible = true;

		// Cancels earlier tweens on the label, on this object and on the cursor.
		Deactivate();
		// A swipe tutorial leaves the cursor moved and faded out.
		handCursor.transform.localPosition = Vector3.zero;
		HandCursorAlphaUpdate(1f);
		handCursor.SetActive(true);
		// Sparks repeat every 0.2 s for a count of effectTime divided by 0.2, truncated, so they
		// span about effectTime.
		LeanTween.delayedCall(gameObject, 0.2f, TapSparks).setRepeat((int)(effectTime / 0.2f));
		LeanTween.delayedCall(gameObject, effectTime, () =>
		{
			HideHandCursor();
			_tutorialVisible = false;
		});

		// The hint is counted at its start and saved at once.
		shieldTutorialTimes++;
		Serialize();
	}
	#endregion
}
