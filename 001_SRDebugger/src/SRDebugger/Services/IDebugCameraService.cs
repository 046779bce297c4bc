namespace SRDebugger.Services
{
    using UnityEngine;

    /// <summary>
    /// Read-only: callers get the camera but cannot replace it through this interface.
    /// </summary>
    public interface IDebugCameraService
    {
        /// <summary>
        /// Gets the Camera used to render the debug panel (overlay camera)
        /// </summary>
        Camera Camera { get; }
    }
}
