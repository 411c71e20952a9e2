/*
 * Base for views that ScreenManager notifies on state entry and exit; both hooks are empty.
 */
using UnityEngine;

public class ScreenView : MonoBehaviour
{
	public virtual void OnEnterState(ScreenState currentState, ScreenState fromState)
    {
    }

    public virtual void OnExitState(ScreenState currentState)
    {
    }
}
