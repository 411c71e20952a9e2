using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

// if user touch button and move touch then click didn't proccess
// with this class click proccessed if user doesn't move touch
public class ButtonDenyMove : Button
{
	[FormerlySerializedAs("allowedXDistance")]
	[SerializeField]
	private float m_allowedXDistance = -1;

	[FormerlySerializedAs("allowedYDistance")]
	[SerializeField]
	private float m_allowedYDistance = -1;

	public float allowedXDistance
	{
		get { return m_allowedXDistance; }
		set { m_allowedXDistance = value; }
	}

	public float allowedYDistance
	{
		get { return m_allowedYDistance; }
		set { m_allowedYDistance = value; }
	}

	public override void OnPointerClick(PointerEventData eventData)
	{
		// A negative limit switches that axis off; with both negative every click goes through.
		if (allowedXDistance >= 0 || allowedYDistance >= 0)
		{
			Vector2 distance = eventData.position - eventData.pressPosition;
			Debug.Log(distance);

			// Movement equal to the limit already cancels the click.
			if ((allowedXDistance >= 0 && Mathf.Abs(distance.x) >= allowedXDistance) || (allowedYDistance >= 0 && Mathf.Abs(distance.y) >= allowedYDistance))
				return;
		}

		base.OnPointerClick(eventData);
	}
}
