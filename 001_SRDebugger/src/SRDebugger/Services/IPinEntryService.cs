using System.Collections.Generic;

namespace SRDebugger.Services
{
    /// <summary>
    /// Reports only whether the entry was valid; the entered digits are not passed back.
    /// </summary>
    public delegate void PinEntryCompleteCallback(bool validPinEntered);

    /// <summary>
    /// Only the first ShowPinEntry gives allowCancel a default of true. The obsolete overload needs
    /// all five arguments, so a call with four binds to the first.
    /// </summary>
    public interface IPinEntryService
    {
        /// <summary>
        /// Gets a value indicating whether currently showing a PIN entry.
        /// </summary>
        bool IsShowingKeypad { get; }

        /// <summary>
        /// Show the PIN entry keypad.
        /// </summary>
        /// <param name="requiredPin">Required PIN</param>
        /// <param name="message">Message to display above the keypad</param>
        /// <param name="callback">Callback when the keypad has been used</param>
        /// <param name="allowCancel">Allow the entry to be cancelled</param>
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback,
            bool allowCancel = true);

        /// <summary>
        /// Show the PIN entry keypad.
        /// </summary>
        /// <param name="requiredPin">Required PIN</param>
        /// <param name="message">Message to display above the keypad</param>
        /// <param name="callback">Callback when the keypad has been used</param>
        /// <param name="blockInput">If set to <c>true</c> block all input while keypad is visible.</param>
        /// <param name="allowCancel">Allow the entry to be cancelled</param>
        [System.Obsolete("blockInput param is deprecated (and ignored), please use overload without it.")]
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool blockInput,
            bool allowCancel);
    }
}
