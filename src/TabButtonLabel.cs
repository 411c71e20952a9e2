/*
 * Colors a tab's TextMeshPro label as checked or unchecked, fetching the label from the same
 * object on first use.
 */
using UnityEngine;
using TMPro;

public class TabButtonLabel : MonoBehaviour
{
	public Color checkedColor = Color.white;
	public Color uncheckedColor = Color.white;
	private TMP_Text _label;

	public void CheckLabel(bool checked_)
	{
		if (!_label)
		{
			_label = GetComponent<TMP_Text>();
		}

		_label.color = checked_ ? checkedColor : uncheckedColor;
	}
}
