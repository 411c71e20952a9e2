/*
 * Shrinks a scroll view's parent to fit short content and turns scrolling off. Once the content
 * overflows, it restores the parent's original insets and turns scrolling back on. Start caches
 * the components and the parent's default top and bottom offsets. Update compares the viewport and
 * content heights every frame.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ScrollViewAutoSize : MonoBehaviour
{
    private ScrollRect _scrollRect;
    private RectTransform _scrollRectTransform;

    private float _defaultParentTopOffset; 
    private float _defaultParentBottomOffset;

    private RectTransform _scrollParentRectTransform;

    void Start()
    {
        _scrollRect = GetComponent<ScrollRect>();
        _scrollRectTransform = GetComponent<RectTransform>();
        _scrollParentRectTransform = _scrollRect.transform.parent.GetComponent<RectTransform>();

        _defaultParentTopOffset = _scrollParentRectTransform.offsetMax.y;
        _defaultParentBottomOffset = _scrollParentRectTransform.offsetMin.y;
    }

    void Update()
    {
        // The offset is positive when the content is shorter than the viewport. The one-unit
        // thresholds below leave a band where nothing changes, so tiny differences do not flip the
        // layout.
        float offset = _scrollRectTransform.rect.height - _scrollRect.content.rect.height;

        if (offset >= 0.0f)
        {
            bool make_min_scroll_parent_offset = (offset >= 1.0f);
            if (make_min_scroll_parent_offset)
            {
                RectTransform parent_rect_transform = _scrollParentRectTransform.parent.GetComponent<RectTransform>();

                // available height for the scroll parent content
                float available_height = parent_rect_transform.rect.height -
                    (_scrollRect.content.rect.height + _scrollRectTransform.offsetMin.y - _scrollRectTransform.offsetMax.y) -
                    (-_defaultParentTopOffset + _defaultParentBottomOffset);

                Vector2 scroll_parent_min = _scrollParentRectTransform.offsetMin;
                Vector2 scroll_parent_max = _scrollParentRectTransform.offsetMax;

                // Half of the spare height goes to each side, which centres the parent. Example:
                // grandparent 1000, content 400, scroll insets 0, default top offset -50 and
                // bottom offset 50. That gives 500 available, so the bottom becomes 300 and the
                // top -300, leaving a parent 400 high.
                scroll_parent_min.y = _defaultParentBottomOffset + available_height / 2.0f;
                scroll_parent_max.y = _defaultParentTopOffset - available_height / 2.0f;

                _scrollParentRectTransform.offsetMin = scroll_parent_min;
                _scrollParentRectTransform.offsetMax = scroll_parent_max;
            }

            if (_scrollRect.enabled)
            {
                // Snaps to the top before disabling; the enabled check makes this run once per
                // switch.
                _scrollRect.verticalNormalizedPosition = 1.0f;

                _scrollRect.enabled = false;
                _scrollRect.verticalScrollbar.gameObject.SetActive(false);
            }
        }
        else
        {
            // Both the inset reset and turning scrolling back on need more than one unit of
            // overflow.
            bool restore_scroll_parent_offset = (offset < -1.0f);
            if (restore_scroll_parent_offset)
            {
                // restore the default offsets if the height differs from the default
                if (_scrollParentRectTransform.offsetMin.y - _scrollParentRectTransform.offsetMax.y - (-_defaultParentTopOffset + _defaultParentBottomOffset) > 1.0f) 
                {
                    Vector2 scroll_parent_min = _scrollParentRectTransform.offsetMin;
                    Vector2 scroll_parent_max = _scrollParentRectTransform.offsetMax;

                    scroll_parent_min.y = _defaultParentBottomOffset;
                    scroll_parent_max.y = _defaultParentTopOffset;

                    _scrollParentRectTransform.offsetMin = scroll_parent_min;
                    _scrollParentRectTransform.offsetMax = scroll_parent_max;
                }

                if (!_scrollRect.enabled)
                {
                    _scrollRect.enabled = true;
                    _scrollRect.verticalScrollbar.gameObject.SetActive(true);
                }
            }
        }
    }
}
