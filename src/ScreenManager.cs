/*
 * Switches the UI between ScreenState objects. It notifies the outgoing state's objects and
 * deactivates them, then activates and notifies the incoming ones. It also keeps a back history
 * for popups and changes the audio mixer snapshot. ShowPreviousState and ShowStateWithName both
 * route through ShowState.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class ScreenManager : MonoBehaviour
{
    public ScreenState currentState;
    public List<ScreenState> previousStates = new List<ScreenState>();
    public AudioMixerSnapshot pauseSnapshot;
    public AudioMixerSnapshot gameSnapshot;
    public AudioMixerSnapshot uiSnapshot;
    private AudioMixerSnapshot _currentSnapshot;

    public void ShowState(ScreenState state)
    {
        if (currentState != state)
        {
			if (currentState != null)
			{
				int index = -1;
				foreach (GameObject go in currentState.gameObjects)
				{
					++index;
					if (go == null)
					{
						continue;
					}

					ScreenView screen_view = go.GetComponent<ScreenView>();
					if (screen_view != null)
					{
						screen_view.OnExitState(currentState);
					}
                    
					// Objects shared with the incoming state stay active instead of being switched
					// off and on again.
					if (!state || System.Array.IndexOf(state.gameObjects, go) < 0)
					{
						go.SetActive(false);
					}
				}
			}

            // A non-popup state resets the history. Opening a popup pushes the current state, and
            // showing a popup already in the history cuts the history back to it: [Main, Options]
            // followed by showing Options gives [Main].
            if (!state || !state.isPopup)
            {
                previousStates.Clear();
            }
            else
            {
                int idx = previousStates.IndexOf(state);
                if (idx >= 0)
                {
                    previousStates.RemoveRange(idx, previousStates.Count - idx);
                }
                else
                {
                    previousStates.Add(currentState);
                }
            }

            ScreenState from_state = currentState;
			currentState = state;

			if (currentState)
			{
				int index = -1;
				foreach (GameObject go in currentState.gameObjects)
				{
					++index;
					if (go == null)
					{
						continue;
					}

					// The object is activated before OnEnterState, so the view runs with its
					// object already active.
					go.SetActive(true);

					ScreenView screen_view = go.GetComponent<ScreenView>();
					if (screen_view)
					{
						screen_view.OnEnterState(currentState, from_state);
					}
				}
			}

            // Only the state named GameState uses the game snapshot. The 0.1 second transition
            // runs only when the snapshot actually changes.
            AudioMixerSnapshot next_snapshot = (currentState != null && currentState.name == "GameState") ? gameSnapshot : uiSnapshot;
            if (next_snapshot != _currentSnapshot)
            {
                _currentSnapshot = next_snapshot;
                _currentSnapshot.TransitionTo(0.1f);
            }
        }
    }

    public void ShowPreviousState()
    {
        if (previousStates.Count > 0)
        {
            ShowState(previousStates[previousStates.Count - 1]);
        }
    }

	public void ShowStateWithName(string state_name_)
	{
		Transform state_transform = transform.Find(state_name_);
		if (state_transform)
		{
			ShowState(state_transform.GetComponent<ScreenState>());
		}
	}
}
