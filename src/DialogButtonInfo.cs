using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Describes one message-dialog button. A null action means the button only closes the dialog.
/// </summary>
public class DialogButtonInfo {
        /// <summary>
        /// title of the button
        /// </summary>
        public string title;

        /// <summary>
        /// background color of the button
        /// </summary>
        public UnityEngine.Color backgroundColor;

        /// <summary>
        /// text color of the button
        /// </summary>
        public UnityEngine.Color textColor;
        
        /// <summary>
        /// event which will be raised once the button gets a click. null value will be interpreted as-is 
        /// and link a general dialog closing callback to the button.
        /// </summary>
        public UnityEngine.Events.UnityAction action;

        /// <summary>
        /// Create button info for dialog box.
        /// </summary>
        /// <param name="title_">visible title of deesired button</param>
        /// <param name="action_">on click action</param>
        /// <param name="background_color_">button background color</param>
        /// <param name="text_color_">button text color</param>
        public DialogButtonInfo(string title_, UnityAction action_, Color background_color_, Color text_color_) {
            title = title_;
            action = action_;
            backgroundColor = background_color_;
            textColor = text_color_;
        }

        /// <summary>
        /// Create button info for dialog box.
        /// </summary>
        /// <param name="title_">visible title of deesired button</param>
        /// <param name="action_">on click action</param>
        public DialogButtonInfo(string title_, UnityAction action_)
            : this(title_, action_, Color.white, Color.white) {
        }

        /// <summary>
        /// Create button info for dialog box.
        /// </summary>
        /// <param name="title_">visible title of desired button</param>
        public DialogButtonInfo(string title_) :
            this(title_, null) { }
    }
