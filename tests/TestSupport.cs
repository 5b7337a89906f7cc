using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using AsyncEngine;
using PdfSharp.Pdf;
using wyDay.TurboActivate;
using Xunit;

// Tests swap the licensing client and pump one message loop, so none run in parallel.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PdfSplitter.Tests
{
	/// <summary>
	/// A licensing client that answers Genuine with the flags that a test wants.
	/// </summary>
	internal class GenuineTurboActivate : TurboActivate
	{
		private readonly int flags;

		public GenuineTurboActivate(int flags)
		{
			this.flags = flags;
		}

		public override IsGenuineResult IsGenuine(out int flags)
		{
			flags = this.flags;
			return IsGenuineResult.Genuine;
		}
	}

	/// <summary>
	/// Begins a test behind the licence check in the given edition, with PDFs made in a folder of
	/// its own; puts the stand-in back and deletes the folder when disposed.
	/// </summary>
	internal sealed class Licensed : IDisposable
	{
		public Licensed(LicenseManager.Edition edition)
		{
			LicenseManager.TurboActivate = new GenuineTurboActivate((int)edition);
			LicenseManager.Validate();
			this.Folder = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(this.Folder);
		}

		public string Folder { get; }

		public string Path(string name)
		{
			return System.IO.Path.Combine(this.Folder, name);
		}

		/// <summary>
		/// Writes a PDF whose pages have the given widths and heights, in points, one pair a page.
		/// </summary>
		public string Pdf(string name, string password, params double[] sizes)
		{
			using (var document = new PdfDocument())
			{
				for (int i = 0; i < sizes.Length; i += 2)
				{
					document.AddPage().MediaBox = new PdfRectangle(new PdfSharp.Drawing.XPoint(0, 0), new PdfSharp.Drawing.XPoint(sizes[i], sizes[i + 1]));
				}

				if (password != null)
				{
					document.SecuritySettings.UserPassword = password;
				}

				document.Save(this.Path(name));
			}

			return this.Path(name);
		}

		public string LetterPdf(string name, string password, int pages)
		{
			return this.Pdf(name, password, Enumerable.Repeat(new double[] { 612, 792 }, pages).SelectMany(size => size).ToArray());
		}

		public void Dispose()
		{
			LicenseManager.TurboActivate = new TurboActivate();
			Directory.Delete(this.Folder, true);
		}

		/// <summary>
		/// Runs start on this thread with a Windows Forms context, as on the program's UI thread,
		/// and pumps messages until done.
		/// </summary>
		public static void OnUiThread(Action start, Func<bool> done)
		{
			var previous = SynchronizationContext.Current;
			SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
			try
			{
				start();
				var watch = Stopwatch.StartNew();
				while (!done())
				{
					Assert.True(watch.Elapsed < TimeSpan.FromSeconds(60), "the work did not complete");
					Application.DoEvents();
					Thread.Sleep(10);
				}
			}
			finally
			{
				SynchronizationContext.SetSynchronizationContext(previous);
			}
		}
	}

	/// <summary>
	/// A view that records what Presenter asks of it and answers from what the test set.
	/// </summary>
	internal class RecordingView : IView
	{
		public List<string> Files = new List<string>();
		public Queue<string> PasswordAnswers = new Queue<string>();
		public List<string> PasswordsAsked = new List<string>();
		public List<string> Errors = new List<string>();
		public List<ProgressDetails> Progress = new List<ProgressDetails>();
		public List<int> ProgressThreads = new List<int>();
		public string Destination;
		public string Completed;
		public PdfProcessingResult Result;

		public void AttachPresenter(Presenter presenter)
		{
		}

		public void ShowBrowseDialog()
		{
		}

		public string GetPassword(string file)
		{
			this.PasswordsAsked.Add(file);
			return this.PasswordAnswers.Dequeue();
		}

		public void SelectFile(string name)
		{
			this.Files = new List<string> { name };
		}

		public void SetFiles(IEnumerable<string> names)
		{
			this.Files = new List<string>(names);
		}

		public void ToggleButtons()
		{
		}

		public void ShowError(string message)
		{
			this.Errors.Add(message);
		}

		public void ReportProgress(ProgressDetails details)
		{
			this.Progress.Add(details);
			this.ProgressThreads.Add(Thread.CurrentThread.ManagedThreadId);
		}

		public string GetMergeDestination()
		{
			return this.Destination;
		}

		public void StartSeparate()
		{
		}

		public void StartMerge()
		{
		}

		public void StartMergeAndSeparate()
		{
		}

		public void SeparateComplete(PdfProcessingResult result)
		{
			this.Completed = "Separate";
			this.Result = result;
		}

		public void MergeComplete(PdfProcessingResult result)
		{
			this.Completed = "Merge";
			this.Result = result;
		}

		public void MergeAndSeparateComplete(PdfProcessingResult result)
		{
			this.Completed = "MergeAndSeparate";
			this.Result = result;
		}
	}

	/// <summary>
	/// Runs a split or a merge in a process of its own, as the program would, so that a refused
	/// licence can end it: "split source legal letter" or "merge source destination".
	/// </summary>
	internal static class ChildProcess
	{
		public static int Main(string[] args)
		{
			var processor = new PdfProcessor { ReportProgress = null };
			if (args[0] == "merge")
			{
				processor.Merge(new[] { new PdfFile(args[1], null) }, args[2]);
			}
			else
			{
				processor.Split(new PdfFile(args[1], null), args[2], args[3]);
			}

			return 0;
		}
	}
}
