/*
 * Waits each frame until the tower's player, with a tutorial controller, comes within the distance
 * given to setTarget. It then asks that controller to show the tutorial named by setTarget's key.
 * When the controller reports success the component destroys itself; an unknown key never
 * succeeds, so checking goes on every frame.
 */
using UnityEngine;

public class DistanceToPlayerChecker : MonoBehaviour {
    float _minDistance;
    string _tutorial;
    Tower _tower;

    // Use this for setting needed info to new triggered tutorial
    public void setTarget(float distanceToPlayer, string tutorial) {
        _minDistance = distanceToPlayer;
        _tutorial = tutorial;
    }

	// Use this for initialization
	void Start () {
        _tower = GameObject.Find("Tower").GetComponent<Tower>();
	}
	
	// Update is called once per frame
	void Update () {
        if (_tower.player && _tower.player.tutorialController && Vector3.Distance(_tower.player.transform.position, this.transform.position) <= _minDistance)
        {
            bool success = false;

            switch (_tutorial)
            {
                case "TutorialJumpOverShown":
                    success = _tower.player.tutorialController.ShowJumpOverIfNecessary();
                    break;
                case "TutorialSwipeToKillShown":
                    success = _tower.player.tutorialController.ShowSwipeToKillIfNecessary();
                    break;
                case "TutorialWatchOutChaserShown":
                    success = _tower.player.tutorialController.ShowWatchOutChaserIfNecessary();
                    break;
                default:
                    break;
            }

            if (success)
            {
                // Removes only this component; the game object stays.
                Destroy(this);
            }
        }
    }
}
