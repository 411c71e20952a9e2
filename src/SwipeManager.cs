/*
 * Turns touch or left-mouse input into one swipe direction, published in a static field that other
 * code reads during the same frame. A press records the start time and position. On release, the
 * move counts as a swipe only if a press was recorded, it took at most 1.5 seconds and it covered
 * more than MinSwipeDistance. The larger axis then decides the direction, with positive meaning
 * right or up.
 */
using UnityEngine;

public class SwipeManager : MonoBehaviour
{
    private const float MaxSwipeTime = 1.5f;

	public float MinSwipeDistance = 5f;
    private Vector2 _startPos = Vector2.zero;
    private bool _swipeStarted;
    private float _startTime;

	/// <summary>
	/// Static and set for one frame only; frames with no swipe end reset it to None.
	/// </summary>
	public static Swipe SwipeDirection;

	void Update ()
    {
		if (Input.touchCount > 0)
        {
            // When touches are present the direction is cleared before processing, so a result
            // from an Ended phase lasts only that frame.
            SwipeDirection = Swipe.None;
            foreach (Touch touch in Input.touches)
            {
                switch (touch.phase)
                {
                    case TouchPhase.Began:
                        handleSwipeStart(touch.position);
                        break;

                    case TouchPhase.Canceled:
                        _swipeStarted = false;
                        break;

                    case TouchPhase.Ended:
                        handleSwipeEnd(touch.position);
                        break;
                }
            }
        }
        else if(Input.GetMouseButtonDown(0))
        {
            // Mouse input is read only on frames with no touches.
            handleSwipeStart(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
        }
        else if(Input.GetMouseButtonUp(0))
        {
            handleSwipeEnd(new Vector2(Input.mousePosition.x, Input.mousePosition.y));
        }
        else
        {
            SwipeDirection = Swipe.None;
        }
    }

    private void handleSwipeStart(Vector2 position)
    {
        _swipeStarted = true;
        _startTime = Time.time;
        _startPos = position;
    }

    private void handleSwipeEnd(Vector2 position)
    {
        float timeTakenForSwipe = Time.time - _startTime;
        // Measured even when no press was recorded; the _swipeStarted check below discards that
        // case.
        float swipeDistance = (position - _startPos).magnitude;

        if (_swipeStarted && timeTakenForSwipe <= MaxSwipeTime && swipeDistance > MinSwipeDistance)
        {
            Vector2 swipe = position - _startPos;
            if (Mathf.Abs(swipe.x) > Mathf.Abs(swipe.y))
            {
                if (swipe.x > 0)
                {
                    SwipeDirection = Swipe.Right;
                }
                else
                {
                    SwipeDirection = Swipe.Left;
                }
            }
            else
            {
                if (swipe.y > 0)
                {
                    // Upward swipes need longer travel than other directions: with
                    // MinSwipeDistance 5, vertical movement must reach 8.75, so a 7-unit upward
                    // swipe yields None while a 7-unit downward one yields Down.
                    if (Mathf.Abs(swipe.y) < MinSwipeDistance * 1.75f)
                    {
                        SwipeDirection = Swipe.None;
                        return;
                    }

                    SwipeDirection = Swipe.Up;
                }
                else
                {
                    SwipeDirection = Swipe.Down;
                }
            }
        }
    }
}
