/*
 * A fixed dialog asks the user to re-verify the license online, exit, or deactivate, and reports
 * the choice through DialogResult. A genuine result gives OK, a not-genuine result or the exit
 * button gives Abort, and deactivation gives Cancel. Each verification result and each
 * deactivation is logged to Sentry.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sentry;
using wyDay.TurboActivate;

namespace PdfSplitter
{
	internal class ReVerifyNow : Form
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button exitApplication;
		private System.Windows.Forms.Button reverifyButton;
		private Label lblDescr;
		private Button deactivateButton;

		public ReVerifyNow()
		{
			this.InitializeComponent();
		}

		private void VerifyClick(object sender, EventArgs e)
		{
			try
			{
				var success = LicenseManager.TurboActivate.IsGenuine(out int flags);
				SentrySdk.CaptureMessage(string.Format("Reverify returned {0} with code {1}", success, flags), SentryLevel.Info);

				// Only the genuine and not-genuine cases close the dialog; an internet error shows
				// a message, and unlisted results do nothing, so the user can retry or pick
				// another button.
				switch (success)
				{
					case IsGenuineResult.Genuine:
					case IsGenuineResult.GenuineFeaturesChanged:
						this.DialogResult = DialogResult.OK;
						this.Close();
						break;
					case IsGenuineResult.NotGenuine:
					case IsGenuineResult.NotGenuineInVM:
						this.DialogResult = DialogResult.Abort;
						this.Close();
						break;
					case IsGenuineResult.InternetError:
						MessageBox.Show("Failed to connect with the activation servers.");
						break;
				}
			}
			catch (Exception ex)
			{
				// The exception is logged and shown, and the dialog stays open for another try.
				SentrySdk.CaptureException(ex);
				MessageBox.Show("Failed to re-verify with the activation servers. Full error: " + ex.Message);
			}
		}

		private void ExitClick(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Abort;
			this.Close();
		}

		private void DeactivateClick(object sender, EventArgs e)
		{
			LicenseManager.TurboActivate.Deactivate(true);
			SentrySdk.CaptureMessage("Deactivate", SentryLevel.Info);
			// Clearing the scope's user after deactivation keeps later Sentry events from carrying
			// this user.
			SentrySdk.ConfigureScope(scope =>
			{
				scope.User = null;
			});

			MessageBox.Show("Your copy of Page Separator was deactivated", "", MessageBoxButtons.OK, MessageBoxIcon.Information);

			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}

			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.exitApplication = new System.Windows.Forms.Button();
			this.reverifyButton = new System.Windows.Forms.Button();
			this.lblDescr = new System.Windows.Forms.Label();
			this.deactivateButton = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// exitApplication
			// 
			this.exitApplication.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.exitApplication.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.exitApplication.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.exitApplication.Location = new System.Drawing.Point(402, 49);
			this.exitApplication.Name = "exitApplication";
			this.exitApplication.Size = new System.Drawing.Size(152, 28);
			this.exitApplication.TabIndex = 5;
			this.exitApplication.Text = "Exit application";
			this.exitApplication.UseVisualStyleBackColor = true;
			this.exitApplication.Click += new System.EventHandler(this.ExitClick);
			// 
			// reverifyButton
			// 
			this.reverifyButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.reverifyButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.reverifyButton.Location = new System.Drawing.Point(13, 49);
			this.reverifyButton.Name = "reverifyButton";
			this.reverifyButton.Size = new System.Drawing.Size(107, 28);
			this.reverifyButton.TabIndex = 3;
			this.reverifyButton.Text = "Re-verify now";
			this.reverifyButton.UseVisualStyleBackColor = true;
			this.reverifyButton.Click += new System.EventHandler(this.VerifyClick);
			// 
			// lblDescr
			// 
			this.lblDescr.AutoSize = true;
			this.lblDescr.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblDescr.Location = new System.Drawing.Point(17, 9);
			this.lblDescr.Name = "lblDescr";
			this.lblDescr.Size = new System.Drawing.Size(537, 30);
			this.lblDescr.TabIndex = 5;
			this.lblDescr.Text = "You must re-verify your license online with the activation servers to continue us" +
    "ing Page Separator.\r\nPress deactivate if you want to move this license to anothe" +
    "r PC. ";
			// 
			// deactivateButton
			// 
			this.deactivateButton.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.deactivateButton.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.deactivateButton.Location = new System.Drawing.Point(232, 49);
			this.deactivateButton.Name = "deactivateButton";
			this.deactivateButton.Size = new System.Drawing.Size(107, 28);
			this.deactivateButton.TabIndex = 4;
			this.deactivateButton.Text = "Deactivate";
			this.deactivateButton.UseVisualStyleBackColor = true;
			this.deactivateButton.Click += new System.EventHandler(this.DeactivateClick);
			// 
			// ReVerifyNow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(571, 86);
			this.ControlBox = false;
			this.Controls.Add(this.deactivateButton);
			this.Controls.Add(this.exitApplication);
			this.Controls.Add(this.reverifyButton);
			this.Controls.Add(this.lblDescr);
			this.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.MinimumSize = new System.Drawing.Size(500, 86);
			this.Name = "ReVerifyNow";
			this.ShowIcon = false;
			this.Padding = new System.Windows.Forms.Padding(10);
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Verify license key";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
