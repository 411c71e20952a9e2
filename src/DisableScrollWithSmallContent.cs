using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Turns scrolling off while the content fits the viewport, snapping it to the top and hiding the
/// scrollbar.
/// </summary>
public class DisableScrollWithSmallContent : MonoBehaviour {
    ScrollRect _scrollRect;
    RectTransform _scrollRectTransform;

    void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _scrollRectTransform = GetComponent<RectTransform>();
    }

    void Update()
    {
        float delta = _scrollRectTransform.rect.height - _scrollRect.content.rect.height;
        if (delta >= 0) // If scrollbar is not NEEDED
        {
            if (_scrollRect.enabled) // And scroll is active
            {
                _scrollRect.verticalNormalizedPosition = 1f;
                _scrollRect.enabled = false;                // Disable it
                if (_scrollRect.verticalScrollbar != null)
                {
                    _scrollRect.verticalScrollbar.gameObject.SetActive(false);      // Hide scrollbar
                }
            }
        }
        // Use -1 - to hack acceptable offset (NOT always empty, but not exaggeratedly needed for one)
        else if (delta < -1f && !_scrollRect.enabled)    // And don't fall into previous if..
        {
            _scrollRect.enabled = true;                // Enable
            if (_scrollRect.verticalScrollbar != null)
            {
                _scrollRect.verticalScrollbar.gameObject.SetActive(true);      // Show scrollbar
            }
        }
    }
}
