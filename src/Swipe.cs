/// <summary>
/// The swipe that SwipeManager saw this frame.
/// </summary>
public enum Swipe
{
	None,
	Up,
	Down,
	Left,
	Right
}
