using System.Collections.Generic;
using AsyncEngine;

namespace PdfSplitter
{
	/// <summary>
	/// The window that Presenter drives: it shows the selection, asks the user, and shows progress
	/// and results.
	/// </summary>
	public interface IView
	{
		void AttachPresenter(Presenter presenter);

		void ShowBrowseDialog();

		string GetPassword(string file);

		void SelectFile(string name);

		void SetFiles(IEnumerable<string> names);

		void ToggleButtons();

		void ShowError(string message);

		void ReportProgress(ProgressDetails details);

		string GetMergeDestination();

		void StartSeparate();

		void StartMerge();

		void StartMergeAndSeparate();

		void SeparateComplete(PdfProcessingResult result);

		/// <summary>
		/// result is null when the merge was refused.
		/// </summary>
		void MergeComplete(PdfProcessingResult result);

		void MergeAndSeparateComplete(PdfProcessingResult result);
	}
}
