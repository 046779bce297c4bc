// Stand-in for the debug-console store asset's debug service: holds the console service and the panel's
// visibility (a headless player draws no panel).
using SRF.Service;

namespace SRDebugger.Services.Implementation
{
    [Service(typeof(IDebugService))]
    public class SRDebugService : IDebugService
    {
        public SRDebugService()
        {
            Console = SRServiceManager.GetService<IConsoleService>();
        }

        public IConsoleService Console { get; private set; }
        public bool IsDebugPanelVisible { get; private set; }
        public event VisibilityChangedDelegate PanelVisibilityChanged;

        public void ShowDebugPanel() => SetVisible(true);
        public void HideDebugPanel() => SetVisible(false);

        void SetVisible(bool visible)
        {
            if (IsDebugPanelVisible == visible) return;
            IsDebugPanelVisible = visible;
            PanelVisibilityChanged?.Invoke(visible);
        }
    }
}
