using UnityEngine;
using SRDebugger.Services;
using SRDebugger.Services.Implementation;
using SRF.Service;

public static class SRDebug
{
    public const string Version = "1.7.0";

    public static IDebugService Instance
    {
        get { return SRServiceManager.GetService<IDebugService>(); }
    }

    /// <summary>
    /// The console service is created before the debug service is requested. Calling again adds no
    /// second console while one is registered.
    /// </summary>
    [RuntimeInitializeOnLoadMethod]
    public static void Init()
    {
        // Ensures the newer console service is loaded if it hasn't already been.
        if (!SRServiceManager.HasService<IConsoleService>())
        {
            new StandardConsoleService();
        }

        // Triggers the service to be initialized.
        SRServiceManager.GetService<IDebugService>();
    }
}
