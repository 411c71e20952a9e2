/*
 * Fills a title, a description and up to two buttons from DialogButtonInfo values, then shows the
 * dialog object. A null info hides its button. Each shown button gets the info's action as a click
 * listener, or HideDialog when the action is null. A custom action does not close the dialog by
 * itself.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Advertisements;

public class MessageDialog : MonoBehaviour
{
    public TMPro.TMP_Text titleLabel;
    public TMPro.TMP_Text descriptionLabel;
    public Button button1;
    public Button button2;

    public void ShowDialog(string title_, string description_, DialogButtonInfo button1_info_, DialogButtonInfo button2_info_ = null)
    {
        titleLabel.text = title_;
        descriptionLabel.text = description_;
        FillButtonWithInfo(button1, button1_info_);
        FillButtonWithInfo(button2, button2_info_);
        gameObject.SetActive(true);
    }

    public void HideDialog()
    {
        FillButtonWithInfo(button1, null);
        FillButtonWithInfo(button2, null);
        gameObject.SetActive(false);
    }

    void FillButtonWithInfo(Button button_, DialogButtonInfo button_info_)
    {
        button_.gameObject.SetActive(button_info_ != null);
        if (button_info_ != null){
            button_.image.color = button_info_.backgroundColor;
            var text = button_.transform.Find("Text").GetComponent<TMPro.TMP_Text>();
            text.color = button_info_.textColor;
            text.text = button_info_.title;

            if(button_info_.action != null) {
                button_.onClick.AddListener(button_info_.action);
            } else {
                button_.onClick.AddListener(HideDialog);
            }
        } else {
            // Filling a button with null, as HideDialog does, is the only place its click
            // listeners are cleared, so showing the dialog again without hiding it adds a second
            // listener.
            button_.onClick.RemoveAllListeners();
        }
    }
  
}
