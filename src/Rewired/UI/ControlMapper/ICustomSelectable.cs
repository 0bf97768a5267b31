namespace Rewired.UI.ControlMapper {
    using UnityEngine;
    using UnityEngine.EventSystems;
    using UnityEngine.Events;

    /// <summary>
    /// An interface to allow custom selectables to have identical functionality as the base Unity selectables.
    /// </summary>
    public interface ICustomSelectable : ICancelHandler {

        // ICancelHandler extends IEventSystemHandler

        /// <summary>
        /// An event that fires when the Cancel input is recieved and the selectable is selected.
        /// </summary>
        event UnityAction CancelEvent;

        /// <summary>
        /// The Sprite to be used as a disabled indication while the pointer is over the selectable.
        /// Requires the selectable's transition mode to be set to Sprite Swap.
        /// </summary>
        Sprite disabledHighlightedSprite { get; set; }

        /// <summary>
        /// The Color to be used as a disabled indication while the pointer is over the selectable.
        /// Requires the selectable's transition mode to be set to Color Tint.
        /// </summary>
        Color disabledHighlightedColor { get; set; }

        /// <summary>
        /// The Animator Trigger to be used as a disabled indication while the pointer is over the selectable.
        /// Requires the selectable's transition mode to be set to Animation.
        /// </summary>
        string disabledHighlightedTrigger { get; set; }

        /// <summary>
        /// Auto nav in the up direction.
        /// </summary>
        bool autoNavUp { get; set; }

        /// <summary>
        /// Auto nav in the down direction.
        /// </summary>
        bool autoNavDown { get; set; }

        /// <summary>
        /// Auto nav in the left direction.
        /// </summary>
        bool autoNavLeft { get; set; }

        /// <summary>
        /// Auto nav in the right direction.
        /// </summary>
        bool autoNavRight { get; set; }
    }
}
