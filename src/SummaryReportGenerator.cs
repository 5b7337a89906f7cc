using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace PdfSplitter
{
	/// <summary>
	/// Writes the plain text reports of the Pro edition: the stacking order of a split and the page
	/// ranges of a merge.
	/// </summary>
	public class SummaryReportGenerator
	{
		/// <summary>
		/// Lists the sources, the total page count and the page numbers of each size group with the
		/// file that holds them.
		/// </summary>
		public void GenerateStackingReport(IEnumerable<PdfFile> files, PdfProcessingResult result, string destination)
		{
			var lines = new List<string> { "STACKING ORDER REPORT", "Source files:" };
			lines.AddRange(files.Select(f => "  " + Path.GetFileName(f.Path)));
			lines.Add(string.Format("Total pages: {0}", result.TotalPages));
			lines.Add(string.Format("Legal pages: {0} in {1}", PageList(result.LegalPages), result.LegalPath));
			lines.Add(string.Format("Letter pages: {0} in {1}", PageList(result.LetterPages), result.LetterPath));
			File.WriteAllLines(destination, lines);
		}

		/// <summary>
		/// Lists the merged file, its total page count and the pages that each source holds in it.
		/// Pages starts with 0 and then has one page count per source.
		/// </summary>
		public void GenerateMergeReport(IEnumerable<PdfFile> files, PdfProcessingResult result, string destination)
		{
			var lines = new List<string> { "MERGE REPORT" };
			lines.Add(string.Format("Merged file: {0}", result.MergePath));
			lines.Add(string.Format("Total pages: {0}", result.TotalPages));
			var first = 1;
			foreach (var source in files.Zip(result.Pages.Skip(1), (file, count) => new { file, count }))
			{
				lines.Add(string.Format("{0}: pages {1}-{2}", Path.GetFileName(source.file.Path), first, first + source.count - 1));
				first += source.count;
			}

			File.WriteAllLines(destination, lines);
		}

		private static string PageList(List<int> pages)
		{
			return pages.Any() ? string.Join(", ", pages) : "none";
		}
	}
}
