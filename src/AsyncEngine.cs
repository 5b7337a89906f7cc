using System;
using System.ComponentModel;
using System.Runtime.ExceptionServices;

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
	/// not work threw; an exception of work is then rethrown there.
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
				if (e.Error != null)
				{
					ExceptionDispatchInfo.Capture(e.Error).Throw();
				}
			};
			worker.RunWorkerAsync();
		}
	}
}
