using System;
using System.ComponentModel;

namespace AsyncEngine
{
	/// <summary>
	/// A progress message and how far the work has come, in percent.
	/// </summary>
	public class ProgressDetails
	{
		public string Message { get; set; }

		public int Percentage { get; set; }
	}

	/// <summary>
	/// Runs work on a BackgroundWorker, then completed on the starting thread's context, whether or
	/// not work threw.
	/// </summary>
	public class BackgroundWorkerAsyncExecutor
	{
		public void ExecuteAsync(Action work, Action completed)
		{
			var worker = new BackgroundWorker();
			worker.DoWork += (sender, e) => work();
			worker.RunWorkerCompleted += (sender, e) =>
			{
				worker.Dispose();
				completed();
			};
			worker.RunWorkerAsync();
		}
	}
}
