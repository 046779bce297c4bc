using SRF.Service;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// IsEnabled and Position are both settable, so callers can hide or move the trigger at
    /// runtime.
    /// </summary>
    public interface IDebugTriggerService
    {
        /// <summary>
        /// Gets/sets a value that controls whether the trigger button should be shown.
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets/sets the trigger button position.
        /// </summary>
        PinAlignment Position { get; set; }
    }
}
