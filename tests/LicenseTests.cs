/*
 * Tests the start of the program, the licence check and the re-verify dialog, using a licensing
 * client that answers NotGenuine to every check. Two tests run the programs as child processes
 * under mono; the others call LicenseManager and ReVerifyNow directly.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace PdfSplitter.Tests
{
	/// <summary>
	/// The start, the licence check and the re-verify dialog, with the licensing stand-in that
	/// refuses every check.
	/// </summary>
	public class LicenseTests
	{
		private static Process Run(string program, params string[] args)
		{
			// Each argument is wrapped in double quotes and joined with a space, so args "a" and
			// "b" give: program "a" "b".
			var start = new ProcessStartInfo("mono", program + " \"" + string.Join("\" \"", args) + "\"")
			{
				UseShellExecute = false,
				WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
			};
			// The child process runs without SENTRY_DSN.
			start.EnvironmentVariables.Remove("SENTRY_DSN");
			return Process.Start(start);
		}

		[Fact]
		public void Start_WithoutASentryDsn_WaitsInTheReVerifyDialog()
		{
			using (var program = Run("PdfSplitter.exe"))
			{
				// The test passes only if the program is still running after 8 seconds; it is then
				// killed so that it does not outlive the test.
				var ended = program.WaitForExit(8000);
				if (!ended)
				{
					program.Kill();
				}

				Assert.False(ended, "the program ended at its start");
			}
		}

		[Fact]
		public void Validate_RefusesWithTheStandIn_AndReVerifyNowAborts()
		{
			Assert.ThrowsAny<Exception>(() => LicenseManager.Validate());

			using (var dialog = new ReVerifyNow())
			{
				// Clicking the button as soon as the dialog shows lets ShowDialog return without a
				// user.
				dialog.Shown += (sender, e) => ((Button)dialog.Controls["reverifyButton"]).PerformClick();

				Assert.Equal(DialogResult.Abort, dialog.ShowDialog());
			}
		}

		[Fact]
		public void Validate_ReadsTheEditionFromTheLicenceFlags()
		{
			using (new Licensed(LicenseManager.Edition.Pro))
			{
				Assert.Equal(LicenseManager.Edition.Pro, LicenseManager.ApplicationEdition);
			}

			using (new Licensed(LicenseManager.Edition.Basic))
			{
				Assert.Equal(LicenseManager.Edition.Basic, LicenseManager.ApplicationEdition);
			}
		}

		[Theory]
		[InlineData("split")]
		[InlineData("merge")]
		public void SplitAndMerge_EndTheProcessWithCode1_WhenTheLicenceIsRefused(string job)
		{
			// The child is a separate process, so it does not share this process's static licence
			// state, and it meets the refusing client.
			using (var test = new Licensed(LicenseManager.Edition.Pro))
			{
				var source = test.Pdf("mixed.pdf", null, 612, 792, 612, 1008);
				using (var child = Run("PdfSplitter.Tests.exe", job, source, test.Path("out_{0}.pdf"), test.Path("letter_{0}.pdf")))
				{
					Assert.True(child.WaitForExit(60000));
					Assert.Equal(1, child.ExitCode);
				}

				// Only the source PDF is left, so the refused job wrote no output.
				Assert.Single(Directory.GetFiles(test.Folder));
			}
		}
	}
}
