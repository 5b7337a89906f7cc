/*
 * Runs StandardForm joined to a Presenter and drives the window through its named controls. The
 * tests check what the list, the buttons and the status label show after a separate job or after
 * reordering and removing files.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace PdfSplitter.Tests
{
	/// <summary>
	/// The main window joined to Presenter as Program joins them.
	/// </summary>
	public class StandardFormTests
	{
		private static T Find<T>(Form form, string name)
			where T : Control
		{
			// Controls[name] searches only the form's direct children, by their Name.
			return (T)form.Controls[name];
		}

		[Fact]
		public void Separate_FromTheWindow_ShowsTheWrittenFiles()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			using (var form = new StandardForm())
			{
				var presenter = new Presenter(form);
				presenter.Start();
				form.Show();
				var source = test.Pdf("mixed.pdf", null, 612, 792, 612, 1008);
				presenter.FilesChosen(new[] { source });
				var files = Find<ListBox>(form, "filesList");
				var separate = Find<Button>(form, "separateButton");
				// The list shows the file name, not the full path.
				Assert.Equal(new object[] { "mixed.pdf" }, files.Items.Cast<object>());
				Assert.True(separate.Enabled);

				// StartSeparate disables every button, so the Add button becoming enabled again
				// marks the end of the job.
				Licensed.OnUiThread(separate.PerformClick, () => Find<Button>(form, "addButton").Enabled);

				// One legal page, so the pattern's {0} is 1.
				var legal = string.Format(OutputPathGenerator.GetLegalOutput(source), 1);
				Assert.True(File.Exists(legal));
				Assert.Contains(legal, Find<Label>(form, "statusLabel").Text);
				Assert.Empty(files.Items);
			}
		}

		[Fact]
		public void MoveUpAndRemove_ActOnTheSelectedFile()
		{
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			using (var form = new StandardForm())
			{
				var presenter = new Presenter(form);
				presenter.Start();
				form.Show();
				presenter.FilesChosen(new[] { test.LetterPdf("a.pdf", null, 1), test.LetterPdf("b.pdf", null, 1) });
				var files = Find<ListBox>(form, "filesList");

				files.SelectedIndex = 1;
				Find<Button>(form, "moveUpButton").PerformClick();

				Assert.StartsWith("b", (string)files.Items[0]);
				// MoveUpClick moved the selection from index 1 to index 0.
				Assert.Equal(0, files.SelectedIndex);
				Find<Button>(form, "removeButton").PerformClick();
				Assert.Single(files.Items);
				// One file is left, and Separate is enabled only at a count of exactly 1.
				Assert.True(Find<Button>(form, "separateButton").Enabled);
			}
		}
	}
}
