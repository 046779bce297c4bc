using SRF.Service;

namespace SRDebugger.Services
{
	/// <summary>
	/// Dock console service. Provides access and integration with the dock console.
	/// </summary>
	public interface IDockConsoleService
    {
        /// <summary>
        /// Gets or sets a value indicating whether this dock console is visible.
        /// </summary>
        /// <value><c>true</c> if this dock console is visible; otherwise, <c>false</c>.</value>
        bool IsVisible { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether this dock console is expanded.
		/// </summary>
		/// <value><c>true</c> if this dock console is expanded; otherwise, <c>false</c>.</value>
		bool IsExpanded { get; set; }

        /// <summary>
        /// Gets or sets the console alignment.
        /// </summary>
        /// <value><see cref="Alignment"/> aligned to the top or bottom</value>
        ConsoleAlignment Alignment { get; set; }
    }
}
