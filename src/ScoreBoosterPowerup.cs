/*
 * Runs the player's score multiplier power-up: Activate multiplies the score step, shows a glow,
 * and schedules Deactivate after the score-multiplier booster's value in seconds. The on-screen
 * multiplier text blinks through the last 15% of that time. StopEffects cancels the timers and
 * restores the step, alpha, glow and UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreBoosterPowerup : MonoBehaviour
{
	private const int DefaultScoreStep = 1;

    GameObject _glowEffect;

    [SerializeField]
    private AudioSource activeSound;
	
	PlayerControl _player;
	
	int _currentScoreStep = DefaultScoreStep;
	public float workTime
	{
		// Read on every use, so a booster upgrade changes the duration of the next activation.
		get { return Engine.inst.playerDataManager.scoreMultiplierBooster.boosterValue; }
	}
	
	public int currentScoreStep
	{
		get {return _currentScoreStep;}
	}
	
	int _tweenId = -1;

    void Awake()
    {
        _glowEffect = transform.Find("Effects/ScoreBoostGlow").gameObject;
		_player = gameObject.GetComponent<PlayerControl>();
    }

	public void Activate(int multiplier)
	{
		// Captured before StopEffects resets the step to 1, so activations stack: a step of 2
		// activated again with 3 becomes 6.
		var prev_score_step = _currentScoreStep;
        
        activeSound.Play();
		
		StopEffects();
		
		_currentScoreStep = prev_score_step * multiplier;
		
		_glowEffect.SetActive(true);
		// The delayed call is not tied to a game object, so its id is kept for StopEffects to
		// cancel.
		_tweenId = LeanTween.delayedCall(workTime, () => 
		{
			Deactivate();
		}).id;
		
		int flashting_count = 4;
		// With a workTime of 4, ft is 0.15 s and blinking starts after 3.4 s, giving four
		// ping-pong loops before the time runs out.
		float ft = (workTime * 0.15f) / flashting_count;
		LeanTween.value(_player.uiController.scoreMultiplierTextMesh.gameObject, 1.0f, 0.0f, ft).setDelay(workTime * 0.85f).setLoopPingPong(flashting_count).setOnUpdate(Blinking);
	}
	
	void Blinking(float value)
	{
		_player.uiController.scoreMultiplierTextMesh.alpha = value;
	}

	public void Deactivate()
	{
		StopEffects();
        activeSound.Stop();
    }
	
	void StopEffects()
	{
		_currentScoreStep = DefaultScoreStep;
		
		// The id is checked because the delayed call may already have finished or been cancelled.
		if(_tweenId >= 0)
		{
			if(LeanTween.isTweening(_tweenId))
			{
				LeanTween.cancel(_tweenId);
			}
		}
		
		// Cancels the blink tween and forces full alpha, so text left mid-blink becomes visible
		// again.
		LeanTween.cancel(_player.uiController.scoreMultiplierTextMesh.gameObject);
		_player.uiController.scoreMultiplierTextMesh.alpha = 1.0f;
		
		_glowEffect.SetActive(false); 

		_player.UpdateUI();
	}
}
