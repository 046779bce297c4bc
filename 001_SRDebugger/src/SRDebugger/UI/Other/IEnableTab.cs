using UnityEngine;
using SRDebugger.Internal;
using SRDebugger.Services;

namespace SRDebugger.UI.Other
{
    /// <summary>
    /// Contract exposing a read-only flag for whether a tab is enabled.
    /// </summary>
    public interface IEnableTab
    {
        bool IsEnabled { get; }
    }
}
