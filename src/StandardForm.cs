/*
 * The main window, which shows the selected files in merge order, turns button clicks into calls
 * on the attached Presenter, and carries out the Presenter's calls back to refill the list, ask
 * for passwords and destinations, and show progress and results. A job runs in three steps: a
 * Start method disables every button, ReportProgress moves the bar, and a Complete method clears
 * the list and writes what was produced into the status label. AttachPresenter must come before
 * any click or browse, because every handler calls through the presenter field without a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AsyncEngine;

namespace PdfSplitter
{
	/// <summary>
	/// The main window: the selected files in merge order, the buttons of each job, and the progress
	/// and outcome of the running one.
	/// </summary>
	public class StandardForm : Form, IView
	{
		/// <summary>
		/// Null until AttachPresenter sets it.
		/// </summary>
		private Presenter presenter;
		private ListBox filesList;
		private Button addButton;
		private Button moveUpButton;
		private Button moveDownButton;
		private Button removeButton;
		private Button separateButton;
		private Button mergeButton;
		private Button mergeAndSeparateButton;
		private ProgressBar progressBar;
		private Label statusLabel;

		public StandardForm()
		{
			// The controls must exist before ToggleButtons reads the list's item count; with an
			// empty list, only Add is enabled.
			this.InitializeComponent();
			this.ToggleButtons();
		}

		public void AttachPresenter(Presenter presenter)
		{
			this.presenter = presenter;
		}

		public void ShowBrowseDialog()
		{
			using (var dialog = new OpenFileDialog { Multiselect = true, Filter = "PDF files (*.pdf)|*.pdf" })
			{
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					this.presenter.FilesChosen(dialog.FileNames);
				}
			}
		}

		/// <summary>
		/// Asks for the password of file; null when the prompt is cancelled.
		/// </summary>
		public string GetPassword(string file)
		{
			// A modal prompt built in code; its OK and Cancel buttons carry DialogResults, so
			// either one closes it and ShowDialog returns the result.
			using (var prompt = new Form { Text = "Password", FormBorderStyle = FormBorderStyle.FixedDialog, ClientSize = new System.Drawing.Size(360, 100), StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
			{
				var label = new Label { Text = "Password for " + System.IO.Path.GetFileName(file), Location = new System.Drawing.Point(10, 10), Size = new System.Drawing.Size(340, 20) };
				var password = new TextBox { UseSystemPasswordChar = true, Location = new System.Drawing.Point(10, 35), Size = new System.Drawing.Size(340, 20) };
				var ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Location = new System.Drawing.Point(194, 65) };
				var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new System.Drawing.Point(275, 65) };
				prompt.Controls.AddRange(new Control[] { label, password, ok, cancel });
				// Enter acts as OK and Escape as Cancel.
				prompt.AcceptButton = ok;
				prompt.CancelButton = cancel;
				return prompt.ShowDialog(this) == DialogResult.OK ? password.Text : null;
			}
		}

		public void SelectFile(string name)
		{
			// The whole list is replaced by this one name.
			this.SetFiles(new[] { name });
		}

		public void SetFiles(IEnumerable<string> names)
		{
			this.filesList.Items.Clear();
			// ListBox.Items.AddRange takes objects, so the names are cast. The list is cleared
			// first, so the new names replace the old ones.
			this.filesList.Items.AddRange(names.Cast<object>().ToArray());
		}

		public void ToggleButtons()
		{
			// Separate needs exactly one file, while merge needs at least one. For example, a
			// count of 2 enables Merge but not Separate, and a count of 0 leaves only Add enabled.
			var count = this.filesList.Items.Count;
			this.addButton.Enabled = true;
			this.separateButton.Enabled = count == 1;
			this.mergeButton.Enabled = this.mergeAndSeparateButton.Enabled = count > 0;
			this.moveUpButton.Enabled = this.moveDownButton.Enabled = this.removeButton.Enabled = count > 0;
		}

		public void ShowError(string message)
		{
			MessageBox.Show(this, message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
		}

		public void ReportProgress(ProgressDetails details)
		{
			this.statusLabel.Text = details.Message;
			// ProgressBar.Value throws outside Minimum..Maximum, which defaults to 0..100, so
			// Percentage must stay in that range.
			this.progressBar.Value = details.Percentage;
		}

		/// <summary>
		/// The chosen path of the merged file, or null when cancelled.
		/// </summary>
		public string GetMergeDestination()
		{
			using (var dialog = new SaveFileDialog { Filter = "PDF files (*.pdf)|*.pdf" })
			{
				return dialog.ShowDialog(this) == DialogResult.OK ? dialog.FileName : null;
			}
		}

		public void StartSeparate()
		{
			this.DisableButtons();
		}

		public void StartMerge()
		{
			this.DisableButtons();
		}

		public void StartMergeAndSeparate()
		{
			this.DisableButtons();
		}

		public void SeparateComplete(PdfProcessingResult result)
		{
			this.ShowWritten(result);
		}

		public void MergeComplete(PdfProcessingResult result)
		{
			this.ShowWritten(result);
		}

		public void MergeAndSeparateComplete(PdfProcessingResult result)
		{
			this.ShowWritten(result);
		}

		private void DisableButtons()
		{
			// Only the form's direct children are walked, and every button is one. Nothing here
			// turns them back on; that is left to a later ToggleButtons call.
			foreach (var button in this.Controls.OfType<Button>())
			{
				button.Enabled = false;
			}
		}

		/// <summary>
		/// Clears the list and says in the status label which files were written.
		/// </summary>
		private void ShowWritten(PdfProcessingResult result)
		{
			this.filesList.Items.Clear();
			// The list and bar are reset even when result is null, as after a refused merge.
			this.progressBar.Value = 0;
			var written = new List<string>();
			if (result != null)
			{
				// A size group with no pages gets no line. For example, a split with 1 legal page
				// and 2 letter pages gives two lines.
				if (result.LegalPages.Any())
				{
					written.Add(string.Format("Legal: {0} pages in {1}", result.LegalPages.Count, result.LegalPath));
				}

				if (result.LetterPages.Any())
				{
					written.Add(string.Format("Letter: {0} pages in {1}", result.LetterPages.Count, result.LetterPath));
				}

				if (result.MergePath != null)
				{
					written.Add(string.Format("Merged: {0} pages in {1}", result.TotalPages, result.MergePath));
				}

				if (result.ReportPath != null)
				{
					written.Add("Report: " + result.ReportPath);
				}
			}

			// With a null result, or with nothing to list, the label says that nothing was
			// written.
			this.statusLabel.Text = written.Any() ? string.Join(Environment.NewLine, written) : "Nothing was written.";
		}

		private void AddClick(object sender, EventArgs e)
		{
			this.presenter.BrowseFiles();
		}

		private void MoveUpClick(object sender, EventArgs e)
		{
			var index = this.filesList.SelectedIndex;
			// -1 means no selection, and 0 cannot move up.
			if (index > 0)
			{
				this.presenter.MoveUp(index);
				// The selection is set after the presenter call so that it follows the moved file.
				this.filesList.SelectedIndex = index - 1;
			}
		}

		private void MoveDownClick(object sender, EventArgs e)
		{
			var index = this.filesList.SelectedIndex;
			// The last item cannot move down.
			if (index >= 0 && index < this.filesList.Items.Count - 1)
			{
				this.presenter.MoveDown(index);
				this.filesList.SelectedIndex = index + 1;
			}
		}

		private void RemoveClick(object sender, EventArgs e)
		{
			var index = this.filesList.SelectedIndex;
			if (index >= 0)
			{
				// The row is removed here and the same index is passed on, so both lists drop the
				// same position.
				this.filesList.Items.RemoveAt(index);
				this.presenter.RemoveAt(index);
			}
		}

		private void SeparateClick(object sender, EventArgs e)
		{
			this.presenter.SeparateClicked();
		}

		private void MergeClick(object sender, EventArgs e)
		{
			this.presenter.MergeClicked();
		}

		private void MergeAndSeparateClick(object sender, EventArgs e)
		{
			this.presenter.MergeAndSeparateClicked();
		}

		/// <summary>
		/// Every control gets a Name, so Controls[name] lookups can find it.
		/// </summary>
		private void InitializeComponent()
		{
			this.filesList = new System.Windows.Forms.ListBox();
			this.addButton = new System.Windows.Forms.Button();
			this.moveUpButton = new System.Windows.Forms.Button();
			this.moveDownButton = new System.Windows.Forms.Button();
			this.removeButton = new System.Windows.Forms.Button();
			this.separateButton = new System.Windows.Forms.Button();
			this.mergeButton = new System.Windows.Forms.Button();
			this.mergeAndSeparateButton = new System.Windows.Forms.Button();
			this.progressBar = new System.Windows.Forms.ProgressBar();
			this.statusLabel = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// filesList
			// 
			this.filesList.Location = new System.Drawing.Point(12, 12);
			this.filesList.Name = "filesList";
			this.filesList.Size = new System.Drawing.Size(400, 244);
			this.filesList.TabIndex = 0;
			// 
			// addButton
			// 
			this.addButton.Location = new System.Drawing.Point(424, 12);
			this.addButton.Name = "addButton";
			this.addButton.Size = new System.Drawing.Size(140, 28);
			this.addButton.TabIndex = 1;
			this.addButton.Text = "Add files…";
			this.addButton.Click += new System.EventHandler(this.AddClick);
			// 
			// moveUpButton
			// 
			this.moveUpButton.Location = new System.Drawing.Point(424, 48);
			this.moveUpButton.Name = "moveUpButton";
			this.moveUpButton.Size = new System.Drawing.Size(140, 28);
			this.moveUpButton.TabIndex = 2;
			this.moveUpButton.Text = "Move up";
			this.moveUpButton.Click += new System.EventHandler(this.MoveUpClick);
			// 
			// moveDownButton
			// 
			this.moveDownButton.Location = new System.Drawing.Point(424, 84);
			this.moveDownButton.Name = "moveDownButton";
			this.moveDownButton.Size = new System.Drawing.Size(140, 28);
			this.moveDownButton.TabIndex = 3;
			this.moveDownButton.Text = "Move down";
			this.moveDownButton.Click += new System.EventHandler(this.MoveDownClick);
			// 
			// removeButton
			// 
			this.removeButton.Location = new System.Drawing.Point(424, 120);
			this.removeButton.Name = "removeButton";
			this.removeButton.Size = new System.Drawing.Size(140, 28);
			this.removeButton.TabIndex = 4;
			this.removeButton.Text = "Remove";
			this.removeButton.Click += new System.EventHandler(this.RemoveClick);
			// 
			// separateButton
			// 
			this.separateButton.Location = new System.Drawing.Point(424, 156);
			this.separateButton.Name = "separateButton";
			this.separateButton.Size = new System.Drawing.Size(140, 28);
			this.separateButton.TabIndex = 5;
			this.separateButton.Text = "Separate";
			this.separateButton.Click += new System.EventHandler(this.SeparateClick);
			// 
			// mergeButton
			// 
			this.mergeButton.Location = new System.Drawing.Point(424, 192);
			this.mergeButton.Name = "mergeButton";
			this.mergeButton.Size = new System.Drawing.Size(140, 28);
			this.mergeButton.TabIndex = 6;
			this.mergeButton.Text = "Merge";
			this.mergeButton.Click += new System.EventHandler(this.MergeClick);
			// 
			// mergeAndSeparateButton
			// 
			this.mergeAndSeparateButton.Location = new System.Drawing.Point(424, 228);
			this.mergeAndSeparateButton.Name = "mergeAndSeparateButton";
			this.mergeAndSeparateButton.Size = new System.Drawing.Size(140, 28);
			this.mergeAndSeparateButton.TabIndex = 7;
			this.mergeAndSeparateButton.Text = "Merge and separate";
			this.mergeAndSeparateButton.Click += new System.EventHandler(this.MergeAndSeparateClick);
			// 
			// progressBar
			// 
			this.progressBar.Location = new System.Drawing.Point(12, 266);
			this.progressBar.Name = "progressBar";
			this.progressBar.Size = new System.Drawing.Size(552, 20);
			this.progressBar.TabIndex = 8;
			// 
			// statusLabel
			// 
			this.statusLabel.Location = new System.Drawing.Point(12, 292);
			this.statusLabel.Name = "statusLabel";
			this.statusLabel.Size = new System.Drawing.Size(552, 80);
			this.statusLabel.TabIndex = 9;
			// 
			// StandardForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(576, 384);
			this.Controls.Add(this.filesList);
			this.Controls.Add(this.addButton);
			this.Controls.Add(this.moveUpButton);
			this.Controls.Add(this.moveDownButton);
			this.Controls.Add(this.removeButton);
			this.Controls.Add(this.separateButton);
			this.Controls.Add(this.mergeButton);
			this.Controls.Add(this.mergeAndSeparateButton);
			this.Controls.Add(this.progressBar);
			this.Controls.Add(this.statusLabel);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.Name = "StandardForm";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Page Separator";
			this.ResumeLayout(false);
		}
	}
}
