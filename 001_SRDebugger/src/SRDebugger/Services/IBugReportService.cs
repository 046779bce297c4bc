using System;
using SRDebugger;

namespace SRDebugger.Services {
	/// <summary>
	/// Service for sending completed bug reports to a server.
	/// </summary>
	public interface IBugReportService {
		/// <summary>
		/// Send a bug report.
		/// </summary>
		/// <param name="report">Completed report with all information.</param>
		/// <param name="completeHandler">Callback for when the report has been sent.</param>
		/// <param name="progressCallback">Optional progress callback.</param>
		void SendBugReport(BugReport report, BugReportCompleteCallback completeHandler, BugReportProgressCallback progressCallback = null);
	}

	/// <summary>
	/// Called when a bug report has been successfully sent (or failed)
	/// </summary>
	/// <param name="didSucceed">Check if the report was sent successfully</param>
	/// <param name="errorMessage">(Optional) error message</param>
	public delegate void BugReportCompleteCallback(bool didSucceed, string errorMessage);
	/// <summary>
	/// Called while a bug report is being sent
	/// </summary>
	/// <param name="progress">Progress as a percentage (normalized)</param>
	public delegate void BugReportProgressCallback(float progress);
}
