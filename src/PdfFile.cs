namespace PdfSplitter
{
	/// <summary>
	/// A selected PDF with the password that opens it, null or empty when it has none.
	/// </summary>
	public class PdfFile
	{
		public PdfFile(string path, string password)
		{
			this.Path = path;
			this.Password = password;
		}

		public string Path { get; }

		public string Password { get; }

		public override string ToString()
		{
			return this.Path;
		}
	}
}
