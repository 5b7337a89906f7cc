/*
 * Runs each Presenter job against a RecordingView and then checks what the view recorded: the
 * completion name, the result, progress, errors, passwords asked and the file list. Each job is
 * started through Licensed.OnUiThread, with a condition that ends the wait once Completed is set.
 * The reports are read back from ReportPath and matched against the lines that
 * SummaryReportGenerator writes.
 */
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace PdfSplitter.Tests
{
	/// <summary>
	/// The jobs that Presenter runs, with a view that records its calls.
	/// </summary>
	public class PresenterTests
	{
		private static string Report(PdfProcessingResult result)
		{
			return File.ReadAllText(result.ReportPath);
		}

		[Fact]
		public void Separate_SplitsTheFile_AndWritesTheStackingOrderReport()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var view = new RecordingView();
				var presenter = new Presenter(view);
				// Pages 1 and 3 are letter and page 2 is legal, so the report should list letter
				// pages as "1, 3".
				var source = test.Pdf("mixed.pdf", null, 612, 792, 612, 1008, 612, 792);
				presenter.FilesChosen(new[] { source });

				Licensed.OnUiThread(presenter.SeparateClicked, () => view.Completed != null);

				Assert.Equal("Separate", view.Completed);
				Assert.Equal(new[] { 2 }, view.Result.LegalPages);
				Assert.Equal(OutputPathGenerator.GetStackingReportOutput(source), view.Result.ReportPath);
				Assert.Contains("Legal pages: 2 in " + view.Result.LegalPath, Report(view.Result));
				Assert.Contains("Letter pages: 1, 3 in " + view.Result.LetterPath, Report(view.Result));
			}
		}

		[Fact]
		public void Merge_WritesTheMergedFile_TheReport_AndProgressOnTheUiThread()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var view = new RecordingView { Destination = test.Path("out.pdf") };
				var presenter = new Presenter(view);
				presenter.FilesChosen(new[] { test.LetterPdf("a.pdf", null, 3), test.LetterPdf("b.pdf", null, 5) });

				Licensed.OnUiThread(presenter.MergeClicked, () => view.Completed != null);

				Assert.Equal("Merge", view.Completed);
				Assert.EndsWith("_8_MERGED_pages.pdf", view.Result.MergePath);
				Assert.True(File.Exists(view.Result.MergePath));
				// The page ranges follow from first = 1 and a count of 3, giving 1-3, and then
				// first = 4 and a count of 5, giving 4-8.
				Assert.Contains("a.pdf: pages 1-3", Report(view.Result));
				Assert.Contains("b.pdf: pages 4-8", Report(view.Result));
				// There are exactly two progress reports, one at the start of each of the two
				// files.
				Assert.Equal(new[] { 0, 50 }, view.Progress.Select(p => p.Percentage));
				Assert.Equal("Processing file " + test.Path("a.pdf"), view.Progress[0].Message);
				// Every progress call must arrive on the test's own thread, not on the worker.
				Assert.All(view.ProgressThreads, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
			}
		}

		[Fact]
		public void MergeAndSeparate_SplitsTheMergedFile()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var view = new RecordingView { Destination = test.Path("out.pdf") };
				var presenter = new Presenter(view);
				// The merged file has three pages: a legal page first, then two letter pages,
				// which is why letter pages are 2 and 3.
				presenter.FilesChosen(new[] { test.Pdf("a.pdf", null, 612, 1008), test.LetterPdf("b.pdf", null, 2) });

				Licensed.OnUiThread(presenter.MergeAndSeparateClicked, () => view.Completed != null);

				Assert.Equal("MergeAndSeparate", view.Completed);
				Assert.True(File.Exists(view.Result.MergePath));
				Assert.True(File.Exists(view.Result.LegalPath));
				Assert.True(File.Exists(view.Result.LetterPath));
				Assert.Contains("Letter pages: 2, 3", Report(view.Result));
			}
		}

		[Fact]
		public void Merge_OntoOneOfTheSources_IsRefused()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var source = test.LetterPdf("a.pdf", null, 1);
				var view = new RecordingView { Destination = source };
				var presenter = new Presenter(view);
				presenter.FilesChosen(new[] { source });

				// The job is called directly and checked straight away, so the refusal has to
				// finish without any background work. A null result matches MergeComplete's rule
				// for a refused merge.
				presenter.MergeClicked();

				Assert.Single(view.Errors);
				Assert.Equal("Merge", view.Completed);
				Assert.Null(view.Result);
			}
		}

		[Fact]
		public void FilesChosen_Pro_TakesNewPdfs_AsksEachPasswordOnce_AndSkipsAWrongOne()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var view = new RecordingView();
				var presenter = new Presenter(view);
				var plain = test.LetterPdf("plain.pdf", null, 1);
				var first = test.LetterPdf("first.pdf", "shared", 1);
				var second = test.LetterPdf("second.pdf", "shared", 1);
				var cancelled = test.LetterPdf("cancelled.pdf", "other", 1);
				var wrong = test.LetterPdf("wrong.pdf", "other", 1);
				// The answers are used in order: "shared" opens first.pdf, null cancels
				// cancelled.pdf, and "wrong" fails on wrong.pdf.
				view.PasswordAnswers.Enqueue("shared");
				view.PasswordAnswers.Enqueue(null);
				view.PasswordAnswers.Enqueue("wrong");

				// notes.txt is not taken.
				presenter.FilesChosen(new[] { plain, test.Path("notes.txt") });
				presenter.FilesChosen(new[] { plain, first, cancelled, wrong, second });

				// second.pdf shares first.pdf's password, and it is added without a prompt.
				Assert.Equal(new[] { first, cancelled, wrong }, view.PasswordsAsked);
				// plain.pdf, chosen twice, appears only once.
				Assert.Equal(new[] { "plain.pdf", "first.pdf", "second.pdf" }, view.Files);
			}
		}

		[Fact]
		public void FilesChosen_Basic_TakesTheFirstPdfOnly_AndNotOneWithAWrongPassword()
		{
			using (var test = new Licensed(LicenseManager.Edition.Basic))
			{
				var view = new RecordingView();
				var presenter = new Presenter(view);
				view.PasswordAnswers.Enqueue("wrong");

				presenter.FilesChosen(new[] { test.LetterPdf("locked.pdf", "secret", 1) });
				// Of these, only a.pdf is expected to be taken.
				presenter.FilesChosen(new[] { test.Path("notes.txt"), test.LetterPdf("a.pdf", null, 1), test.LetterPdf("b.pdf", null, 1) });
				presenter.FilesChosen(new[] { test.Path("b.pdf") });

				Assert.Equal(new[] { "a.pdf" }, view.Files);
				// Exactly one error was shown across all three calls.
				Assert.Single(view.Errors);
			}
		}
	}
}
