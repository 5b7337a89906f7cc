/*
 * Holds the outcome of a split or merge: page counts, the page numbers sent to each output, and
 * the written paths. The constructor creates every list empty, so callers can add to them at once.
 */
using System.Collections.Generic;

namespace PdfSplitter
{
	public class PdfProcessingResult
	{
		public PdfProcessingResult()
		{
			this.Pages = new List<int>();
			this.LetterPages = new List<int>();
			this.LegalPages = new List<int>();
		}

		public int TotalPages { get; set; }

		public List<int> LegalPages { get; set; }

		public List<int> LetterPages { get; set; }

		public string LegalPath { get; set; }

		public string LetterPath { get; set; }

		public string MergePath { get; set; }

		public string ReportPath { get; set; }

		public ICollection<int> Pages { get; set; }
	}
}
