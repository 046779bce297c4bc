using System;
using SRF.Service;

namespace SRDebugger.Services
{
	/// <summary>
	/// Debugging panel service. Provides access and integration with the debug panel.
	/// </summary>
	public interface IDebugPanelService
    {
		/// <summary>
		/// Gets a value indicating whether this instance is loaded.
		/// </summary>
		bool IsLoaded { get; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is visible.
        /// </summary>
        bool IsVisible { get; set; }

		/// <summary>
		/// Gets the selected debug panel tab, or null if not loaded.
		/// </summary>
	    DefaultTabs? ActiveTab { get; }

		/// <summary>
		/// Occurs when visibility changed.
		/// </summary>
		event Action<IDebugPanelService, bool> VisibilityChanged;

		/// <summary>
		/// Destroys the debug panel, removing anything allocated. Any further calls to IsVisible will reload the panel.
		/// </summary>
		void Unload();

		/// <summary>
		/// Opens a specific tab
		/// </summary>
		void OpenTab(DefaultTabs tab);
	}
}
