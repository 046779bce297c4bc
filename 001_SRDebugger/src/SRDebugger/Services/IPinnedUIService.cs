using System;
using SRDebugger.Internal;

namespace SRDebugger.Services
{
	/// <summary>
	/// Service for obtaining and managing pinned UI.
	/// </summary>
	public interface IPinnedUIService
	{
		/// <summary>
		/// Occurs when an option has been pinned or unpinned.
		/// </summary>
		event Action<OptionDefinition, bool> OptionPinStateChanged;

		/// <summary>
		/// Gets or sets a value indicating whether the profiler is pinned.
		/// </summary>
		bool IsProfilerPinned { get; set; }

        /// <summary>
        /// Pin an option.
        /// </summary>
        /// <param name="option">Option to pin</param>
        /// <param name="order">Sorting order (-1 to add at end)</param>
        void Pin(OptionDefinition option, int order = -1);

		/// <summary>
		/// Unpin an option, or ignore if not already pinned.
		/// </summary>
		/// <param name="option"></param>
		void Unpin(OptionDefinition option);

		/// <summary>
		/// Unpin all pinned items
		/// </summary>
		void UnpinAll();

		/// <summary>
		/// Check if an option is pinned
		/// </summary>
		/// <param name="option">Option</param>
		bool HasPinned(OptionDefinition option);
	}
}
