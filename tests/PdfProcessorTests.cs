/*
 * Runs PdfProcessor's Split, Merge and NeedsPassword on PDFs that each test creates. Each test
 * checks the returned result and counts pages in the written files. The numbers given to test.Pdf
 * are width and height pairs in points, one pair per page.
 */
using System;
using System.IO;
using System.Linq;
using Aspose.Pdf;
using Xunit;

namespace PdfSplitter.Tests
{
	/// <summary>
	/// Split, Merge and the password check of PdfProcessor, on PDFs made by each test.
	/// </summary>
	public class PdfProcessorTests
	{
		/// <summary>
		/// Opens the file without a password, so it suits only unprotected outputs.
		/// </summary>
		private static int PageCount(string path)
		{
			using (var document = new Document(path))
			{
				return document.Pages.Count;
			}
		}

		[Fact]
		public void Split_SortsPagesByTheirLongerSide_AndNamesEachFileWithItsCount()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				// Four pages: 612x792, 612x1008, 1008x612 and 612x828. Pages 2 and 3 are expected
				// as legal, since page 3 is landscape but its longer side is 1008. Pages 1 and 4
				// are expected as letter.
				var source = test.Pdf("mixed.pdf", null, 612, 792, 612, 1008, 1008, 612, 612, 828);

				var result = new PdfProcessor { ReportProgress = null }.Split(new PdfFile(source, null), test.Path("legal_{0}.pdf"), test.Path("letter_{0}.pdf"));

				Assert.Equal(new[] { 1, 4 }, result.LetterPages);
				Assert.Equal(new[] { 2, 3 }, result.LegalPages);
				Assert.Equal(4, result.TotalPages);
				// The {0} in the pattern is filled with the group's page count, 2.
				Assert.Equal(test.Path("legal_2.pdf"), result.LegalPath);
				Assert.Equal(2, PageCount(result.LegalPath));
				Assert.Equal(2, PageCount(result.LetterPath));
			}
		}

		[Fact]
		public void Split_WritesNoFileForAnEmptyGroup()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var source = test.LetterPdf("letter.pdf", null, 2);

				var result = new PdfProcessor { ReportProgress = null }.Split(new PdfFile(source, null), test.Path("legal_{0}.pdf"), test.Path("letter_{0}.pdf"));

				// The legal group is empty, so the path is named with 0, but no file is created.
				Assert.Equal(test.Path("legal_0.pdf"), result.LegalPath);
				Assert.False(File.Exists(result.LegalPath));
				Assert.Equal(2, PageCount(result.LetterPath));
			}
		}

		[Fact]
		public void Merge_JoinsProtectedAndPlainFilesInOrder_AndThrowsWhenASourceCannotBeOpened()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var files = new[]
				{
					new PdfFile(test.LetterPdf("protected.pdf", "secret", 3), "secret"),
					new PdfFile(test.LetterPdf("plain.pdf", null, 5), null),
				};

				var result = new PdfProcessor { ReportProgress = null }.Merge(files, test.Path("merged_{0}.pdf"));

				// Pages starts with 0, followed by each source's count, 3 and 5, which add up to
				// 8. That total also names the output, merged_8.pdf.
				Assert.Equal(new[] { 0, 3, 5 }, result.Pages);
				Assert.Equal(8, result.TotalPages);
				Assert.Equal(8, PageCount(test.Path("merged_8.pdf")));
				// A source that cannot be opened must make Merge throw.
				Assert.ThrowsAny<Exception>(() => new PdfProcessor { ReportProgress = null }.Merge(new[] { files[1], new PdfFile(test.Path("missing.pdf"), null) }, test.Path("partial_{0}.pdf")));
			}
		}

		[Fact]
		public void Merge_InTheBasicEdition_WritesNothing()
		{
			using (var test = new Licensed(LicenseManager.Edition.Basic))
			{
				var result = new PdfProcessor { ReportProgress = null }.Merge(new[] { new PdfFile(test.LetterPdf("plain.pdf", null, 2), null) }, test.Path("merged_{0}.pdf"));

				Assert.Empty(result.Pages);
				Assert.Null(result.MergePath);
				// Only the source is left in the folder.
				Assert.Equal(new[] { "plain.pdf" }, Directory.GetFiles(test.Folder).Select(Path.GetFileName));
			}
		}

		[Fact]
		public void NeedsPassword_IsFalseOnlyWithTheRightPassword()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var source = test.LetterPdf("protected.pdf", "secret", 1);

				// NeedsPassword is true with no password or a wrong one, and false only with the
				// right one.
				Assert.True(PdfProcessor.NeedsPassword(source));
				Assert.True(PdfProcessor.NeedsPassword(source, "wrong"));
				Assert.False(PdfProcessor.NeedsPassword(source, "secret"));
			}
		}
	}
}
