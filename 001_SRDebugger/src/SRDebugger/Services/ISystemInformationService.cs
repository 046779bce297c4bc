using System.Collections.Generic;
using SRDebugger.Internal;

namespace SRDebugger.Services
{
	public interface ISystemInformationService
	{
		/// <summary>
		/// Returns names only; entries are fetched per category through GetInfo.
		/// </summary>
		IEnumerable<string> GetCategories();
		IList<InfoEntry> GetInfo(string category);
		/// <summary>
		/// Without a category, the entry goes under "Default".
		/// </summary>
		void Add(InfoEntry info, string category = "Default");

        /// <summary>
        /// Create a report of debug info, in <see cref="Dictionary{TKey,TValue}"/> format
        /// </summary>
        /// <param name="includePrivate">If set to <c>true</c> includes private information.</param>
        Dictionary<string, Dictionary<string, object>> CreateReport(bool includePrivate = false);
	}
}
