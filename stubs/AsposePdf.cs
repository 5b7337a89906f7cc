// Stand-in for the paid library Aspose.Pdf: a small working replacement that hands the PDF work
// to PDFsharp, with only the members that PdfSplitter calls.
using System;
using PdfSharp.Pdf;
using PdfSharp.Pdf.IO;

namespace Aspose.Pdf
{
	/// <summary>
	/// The format that a document is saved in.
	/// </summary>
	public enum SaveFormat
	{
		Pdf
	}

	/// <summary>
	/// A PDF document: opened from a file for reading, or empty to be written.
	/// </summary>
	public class Document : IDisposable
	{
		private readonly PdfDocument document;

		public Document()
		{
			this.document = new PdfDocument();
			this.Pages = new Pages(this.document);
		}

		/// <summary>
		/// Opens a file for reading; throws when it is missing or needs a password.
		/// </summary>
		public Document(string path)
			: this(PdfReader.Open(path, PdfDocumentOpenMode.Import))
		{
		}

		/// <summary>
		/// Opens a protected file for reading; throws when the password is wrong.
		/// </summary>
		public Document(string path, string password)
			: this(PdfReader.Open(path, password, PdfDocumentOpenMode.Import))
		{
		}

		private Document(PdfDocument document)
		{
			this.document = document;
			this.Pages = new Pages(document);
		}

		public Pages Pages { get; }

		public void Save(string path)
		{
			this.document.Save(path);
		}

		public void Save(string path, SaveFormat format)
		{
			this.Save(path);
		}

		public void Dispose()
		{
			this.document.Dispose();
		}
	}

	/// <summary>
	/// The pages of a document, numbered from 1.
	/// </summary>
	public class Pages
	{
		private readonly PdfDocument document;

		internal Pages(PdfDocument document)
		{
			this.document = document;
		}

		public int Count
		{
			get { return this.document.PageCount; }
		}

		public Page this[int number]
		{
			get { return new Page(this.document.Pages[number - 1]); }
		}

		/// <summary>
		/// Copies a page of another document to the end of this one.
		/// </summary>
		public void Add(Page page)
		{
			this.document.AddPage(page.PdfPage);
		}
	}

	/// <summary>
	/// One page of a document.
	/// </summary>
	public class Page
	{
		internal Page(PdfPage page)
		{
			this.PdfPage = page;
		}

		internal PdfPage PdfPage { get; }

		/// <summary>
		/// The page's media box, in points.
		/// </summary>
		public Rectangle Rect
		{
			get { return new Rectangle(this.PdfPage.MediaBox.Width, this.PdfPage.MediaBox.Height); }
		}
	}

	/// <summary>
	/// The size of a page in points.
	/// </summary>
	public class Rectangle
	{
		internal Rectangle(double width, double height)
		{
			this.Width = width;
			this.Height = height;
		}

		public double Width { get; }

		public double Height { get; }
	}

	/// <summary>
	/// Loads nothing: the replacement has no evaluation limits for a licence to lift.
	/// </summary>
	public class License
	{
		public bool Embedded { get; set; }

		public void SetLicense(string name)
		{
		}
	}
}

namespace Aspose.Pdf.Facades
{
	/// <summary>
	/// Joins documents page by page.
	/// </summary>
	public class PdfFileEditor
	{
		/// <summary>
		/// Appends every page of each source, in order, to destination.
		/// </summary>
		public void Concatenate(Document[] sources, Document destination)
		{
			foreach (var source in sources)
			{
				for (int i = 1; i <= source.Pages.Count; i++)
				{
					destination.Pages.Add(source.Pages[i]);
				}
			}
		}
	}
}
