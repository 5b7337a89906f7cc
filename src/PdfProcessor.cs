/*
 * Splits a PDF into two files by page size, and merges several PDFs into one, using Aspose.Pdf
 * documents. Split measures each page's longer side against a limit and records the page numbers
 * for each group. It then reopens the source once for each non-empty group and copies those pages
 * out. Merge concatenates every source into one new document and records each file's page count.
 * Both first check the license, report progress through a callback, and fill a page count into the
 * output path format strings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Aspose.Pdf;
using Aspose.Pdf.Facades;

namespace PdfSplitter
{
	class PdfProcessor
	{
		/// <summary>
		/// Letter height of 792 points plus 36, so 828 in all; a 612 by 1008 page has a longer side
		/// of 1008 and goes to the legal group.
		/// </summary>
		private const float Limit = 792 + 36; //half inch per side

		public Action<AsyncEngine.ProgressDetails> ReportProgress
		{
			set
			{
				// A null callback is swapped for a no-op, so later progress calls need no null
				// check.
				if (value != null)
				{
					reportProgress = value;
				}
				else
				{
					reportProgress = p => { };
				}
			}
		}
		private Action<AsyncEngine.ProgressDetails> reportProgress;

		public PdfProcessingResult Split(PdfFile file, string legalOutput, string letterOutput)
		{
			try
			{
				// A failed license check ends the whole process with exit code 1 instead of
				// throwing to the caller.
				LicenseManager.Validate();
			}
			catch
			{
				//app cannot be started
				Environment.Exit(1);
			}

			reportProgress(new AsyncEngine.ProgressDetails { Message = string.Format("Processing file {0}", file) });
			var r = new PdfProcessingResult();
			var legalPages = new List<int>();
			var letterPages = new List<int>();

			using (var reader = CreateReader(file))
			{
				// Aspose page indexes start at 1, so the stored numbers are 1-based and
				// ExtractPages uses them as they are.
				for (int i = 1; i <= reader.Pages.Count; i++)
				{
					var rec = reader.Pages[i].Rect;
					var largest = rec.Height;

					// Using the larger side makes a landscape page fall in the same group as the
					// same page in portrait.
					if (rec.Width > largest)
					{
						largest = rec.Width;
					}

					if (largest <= Limit)
					{
						letterPages.Add(i);
						continue;
					}
					legalPages.Add(i);
				}

				r.TotalPages = reader.Pages.Count;
			}

			// The {0} placeholder receives the group's page count, so "legal-{0}.pdf" with 3 legal
			// pages becomes "legal-3.pdf".
			legalOutput = string.Format(legalOutput, legalPages.Count);
			letterOutput = string.Format(letterOutput, letterPages.Count);
			r.LegalPath = legalOutput;
			r.LegalPages = legalPages;
			r.LetterPath = letterOutput;
			r.LetterPages = letterPages;

			// An empty group writes no file, but its formatted path is still set in the result.
			if (legalPages.Any())
			{
				reportProgress(new AsyncEngine.ProgressDetails { Message = string.Format("Extracting Legal pages from {0}", file) });
				ExtractPages(file, legalOutput, legalPages);
			}
			if (letterPages.Any())
			{
				reportProgress(new AsyncEngine.ProgressDetails { Message = string.Format("Extracting Letter pages from {0}", file) });
				ExtractPages(file, letterOutput, letterPages);
			}

			return r;
		}

		public PdfProcessingResult Merge(PdfFile[] files, string destination)
		{
			var r = new PdfProcessingResult();

			try
			{
				LicenseManager.Validate();
			}
			catch
			{
				//app cannot be started
				Environment.Exit(1);
			}

			// The Basic edition gets an empty result with no merge and no MergePath.
			if (LicenseManager.ApplicationEdition == LicenseManager.Edition.Basic)
			{
				return r;
			}

			var opened = new List<Document>();
			// Any exception ends the merge and is passed on to the caller. MergePath is set only
			// after every file is concatenated.
			try
			{
				var i = 0;
				var mergeEditor = new PdfFileEditor();
				using (var master = new Document())
				{
					// Pages starts with 0 and then gets each file's count, so files of 3 and 5
					// pages give [0, 3, 5] and TotalPages 8.
					r.Pages.Add(0);
					while (i < files.Length)
					{
						// The integer percentage is computed before the file is added, so four
						// files report 0, 25, 50 and 75.
						reportProgress(new AsyncEngine.ProgressDetails { Message = string.Format("Processing file {0}", files[i]), Percentage = i * 100 / files.Length });
						opened.Add(CreateReader(files[i]));

						var open = opened.Last();
						mergeEditor.Concatenate(new[] { open }, master);

						r.TotalPages += open.Pages.Count;
						i++;
						r.Pages.Add(open.Pages.Count);

					}

					destination = string.Format(destination, r.TotalPages);
					r.MergePath = destination;
					master.Save(destination, SaveFormat.Pdf);
					return r;
				}
			}
			finally
			{
				// Sources stay open until the master has been saved, and they are disposed here
				// even when a step throws.
				foreach (var d in opened)
				{
					d.Dispose();
				}
			}
		}

		private static void ExtractPages(PdfFile sourcePdf, string outputPdfPath, IEnumerable<int> pagesToExtract)
		{
			if (sourcePdf.Path == outputPdfPath)
			{
				throw new Exception("For Extracting PDFs the source and output cannot be the same -- use Delete and inverse your range");
			}

			using (var reader = CreateReader(sourcePdf))
			using (var writer = new Document())
			{
				foreach (var page in pagesToExtract)
				{
					writer.Pages.Add(reader.Pages[page]);
				}
				writer.Save(outputPdfPath);
			}
		}

		private static Document CreateReader(PdfFile file)
		{
			if (!string.IsNullOrEmpty(file.Password))
			{
				return new Document(file.Path, file.Password);
			}

			return new Document(file.Path);
		}

		public static bool NeedsPassword(string file, string password = "")
		{
			// Any exception while opening with the given password, empty by default, returns true,
			// not only a wrong-password error.
			try
			{
				using (new Document(file, password))
				{
				}

				return false;
			}
			catch (Exception)
			{
				return true;
			}
		}
	}
}
