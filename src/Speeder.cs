/*
 * Raises the movement and jump multipliers for a limited time and shows a glow while they are
 * raised. Activate first clears any running boost. It then sets both multipliers and schedules a
 * LeanTween delayed call that restores them to 1 after workTime seconds. Deactivate restores them
 * at once and cancels that call.
 */
using UnityEngine;

public class Speeder : MonoBehaviour
{
    private const float DefaultQ = 1f;

    /// <summary>
    /// Duration comes from the boots booster's current value.
    /// </summary>
    public float workTime{ get { return Engine.inst.playerDataManager.bootsBooster.boosterValue;} }

    public float increaseQ = 2;
	public float increaseJumpQ = 1.5f;
    public float currentQ{ get { return _currentQ;} }
	public float currentJumpQ{ get { return _currentJumpQ;} }
    	
	private GameObject _speederGlow;

    private float _currentQ = DefaultQ;
	private float _currentJumpQ = DefaultQ;

    /// <summary>
    /// -1 means no delayed call has been scheduled yet.
    /// </summary>
    private int _tweenId = -1;


    private void Awake()
    {
        _speederGlow = transform.Find("Effects/SpeederGlow").gameObject;
    }
	
	public void Activate ()
    {
        Deactivate();

		_currentQ = increaseQ;
		_currentJumpQ = increaseJumpQ;
        
		_speederGlow.SetActive(true);

        _tweenId = LeanTween.delayedCall(workTime, () =>
        {
			_currentQ = DefaultQ;
			_currentJumpQ = DefaultQ;
			
			_speederGlow.SetActive(false);
        }).id;
	}
	
	public void Deactivate ()
    {
        _currentQ = DefaultQ;
        _currentJumpQ = DefaultQ;

        if (_tweenId >= 0 && LeanTween.isTweening(_tweenId))
        {
            LeanTween.cancel(_tweenId);
        }

        _speederGlow.SetActive(false);
    }
}
