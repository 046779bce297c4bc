// Stand-in for the debug-console store asset's debug service interface (what SRDebug.Instance returns).
namespace SRDebugger.Services
{
    public interface IDebugService
    {
        IConsoleService Console { get; }
        bool IsDebugPanelVisible { get; }
        event VisibilityChangedDelegate PanelVisibilityChanged;
        void ShowDebugPanel();
        void HideDebugPanel();
    }
}
