/*
 * Raises a hit flag for 0.2 seconds with a LeanTween delayed call; calling Activate again cancels
 * the pending reset and restarts the window.
 */
using UnityEngine;

public class HitController : MonoBehaviour {
	bool _hitActive = false;
	int _tweenId = -1; 

	public bool hitActive {
		get { return _hitActive; }
	}

	public void Activate() {
		if (_tweenId >= 0) {
			LeanTween.cancel (_tweenId);
		}
		_hitActive = true;
		_tweenId = LeanTween.delayedCall (0.2f, () => {
			_hitActive = false;
			_tweenId = -1;
		}).id;
	}

}
