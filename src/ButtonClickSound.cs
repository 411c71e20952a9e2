/*
 * Plays audioSource on each click of the Button on this object, through a listener added in Start;
 * an unset source plays nothing.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class ButtonClickSound : MonoBehaviour
{
    public AudioSource audioSource;

    void Start()
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnButtonClick);
    }

    private void OnButtonClick()
    {
        if (audioSource != null)
        {
            audioSource.Play();
        }
    }
}
