/*
 * Keeps the list of PDFs the user has chosen and runs merge, split, or merge-then-split on them
 * through a view interface. The user picks files, which are checked for passwords, and can then
 * reorder or remove them. Each operation runs the PDF work in the background and relays progress
 * to the thread that started it. The completion step may write a report in the Pro edition, always
 * empties the selection, and then notifies the view. OutputPathGenerator builds every output and
 * report path from the source or destination path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AsyncEngine;

namespace PdfSplitter
{
    public class Presenter
    {
        private readonly IView view;
        /// <summary>
        /// Shared by every operation: the list order is the merge order. Each finished merge or
        /// split empties the list, and so does a rejected merge destination.
        /// </summary>
        private List<PdfFile> selectedFiles = new List<PdfFile>();

        public Presenter(IView view)
        {
            this.view = view;
        }

        public void Start()
        {
            view.AttachPresenter(this);
        }

        public void BrowseFiles()
        {
            view.ShowBrowseDialog();
        }

        /// <summary>
        /// Non-.pdf names are ignored, with the extension compared case-insensitively. The Basic
        /// edition accepts one file in total; other editions append every new PDF from the batch.
        /// </summary>
        public void FilesChosen(string[] fileNames)
        {
            if (LicenseManager.ApplicationEdition == LicenseManager.Edition.Basic)
            {
                // Only the first PDF in the batch is used, even when several are passed.
                string fileName = fileNames.FirstOrDefault(name => ".pdf".Equals(Path.GetExtension(name), StringComparison.InvariantCultureIgnoreCase));
                if (string.IsNullOrEmpty(fileName))
                {
                    return;
                }

                if (selectedFiles.Count == 0)
                {
                    if (PdfProcessor.NeedsPassword(fileName, ""))
                    {
                        string password = view.GetPassword(fileName);
                        // A cancelled, empty or wrong password leaves the selection unchanged.
                        if (string.IsNullOrEmpty(password) || PdfProcessor.NeedsPassword(fileName, password))
                        {
                            return;
                        }
                        else
                        {
                            view.SelectFile(Path.GetFileName(fileName));
                            view.ToggleButtons();
                            selectedFiles.Add(new PdfFile(fileName, password));
                        }
                    }
                    else
                    {
                        view.SelectFile(Path.GetFileName(fileName));
                        view.ToggleButtons();
                        selectedFiles.Add(new PdfFile(fileName, null));
                    }
                }
                else
                {
                    view.ShowError("Only one file can be selected in Basic version");
                }
            }
            else
            {
                // Files already selected are skipped by exact path string, so the same file with
                // different letter case is added twice.
                var pdfFiles = fileNames
                    .Where(name => ".pdf".Equals(Path.GetExtension(name), StringComparison.InvariantCultureIgnoreCase))
                    .Where(file => !selectedFiles.Select(s => s.Path).Contains(file))
                    .ToList();
                foreach (var file in pdfFiles)
                {
                    if (PdfProcessor.NeedsPassword(file, ""))
                    {
                        // Passwords of files already in the list, including ones added earlier in
                        // this loop, are tried first. For example, if two files share a password,
                        // the user is asked only once.
                        var allPasswords = selectedFiles.Select(pdfFile => pdfFile.Password)
                            .Where(s => !string.IsNullOrEmpty(s));
                        string matchingPassword = allPasswords.FirstOrDefault(pass => !PdfProcessor.NeedsPassword(file, pass));

                        if (string.IsNullOrEmpty(matchingPassword))
                        {
                            string newPassword = view.GetPassword(file);
                            if (string.IsNullOrEmpty(newPassword) || PdfProcessor.NeedsPassword(file, newPassword))
                            {
                                // A file whose password prompt is cancelled or answered wrongly is
                                // skipped while the rest of the batch is still added.
                                continue;
                            }
                            else
                            {
                                selectedFiles.Add(new PdfFile(file, newPassword));
                            }
                        }
                        else
                        {
                            selectedFiles.Add(new PdfFile(file, matchingPassword));
                        }
                    }
                    else
                    {
                        selectedFiles.Add(new PdfFile(file, null));
                    }
                }

                // The view gets bare file names in list order. Full paths stay only in
                // selectedFiles.
                view.SetFiles(selectedFiles.Select(s => Path.GetFileName(s.Path)).ToArray());
                view.ToggleButtons();
            }
        }

        /// <summary>
        /// The index must be at least 1, because moving index 0 would call Insert(-1), which
        /// throws.
        /// </summary>
        public void MoveUp(int index)
        {
            var selected = selectedFiles[index];

            selectedFiles.RemoveAt(index);
            selectedFiles.Insert(index - 1, selected);
            view.SetFiles(selectedFiles.Select(s => Path.GetFileName(s.Path)));
        }

        /// <summary>
        /// The index must be at most Count - 2. For example, with three files, MoveDown(1) removes
        /// the item and reinserts it at 2, the end. MoveDown(2) would insert at 3 into a two-item
        /// list and throw.
        /// </summary>
        public void MoveDown(int index)
        {
            var selected = selectedFiles[index];

            selectedFiles.RemoveAt(index);
            selectedFiles.Insert(index + 1, selected);
            view.SetFiles(selectedFiles.Select(s => Path.GetFileName(s.Path)));
        }

        /// <summary>
        /// Out-of-range indexes are ignored, but the buttons are still toggled. The view's file
        /// list is not refreshed here.
        /// </summary>
        public void RemoveAt(int index)
        {
            if (index >= 0 && index < selectedFiles.Count)
            {
                selectedFiles.RemoveAt(index);
            }

            view.ToggleButtons();
        }

        private void Separate(PdfFile file)
        {
            // Captured on the calling thread so that progress from the background split can be
            // posted back to it.
            SynchronizationContext context = SynchronizationContext.Current;
            PdfProcessor splitter = new PdfProcessor
            {
                ReportProgress = p => context.Post(d => view.ReportProgress(p), null),
            };

            BackgroundWorkerAsyncExecutor executor = new BackgroundWorkerAsyncExecutor();
            string outputLegal = OutputPathGenerator.GetLegalOutput(file.Path);
            string outputLetter = OutputPathGenerator.GetLetterOutput(file.Path);

            // Shared by both lambdas: the work step replaces it with the split result, and the
            // completion step reads it.
            var result = new PdfProcessingResult();
            executor.ExecuteAsync(
                () =>
                {
                    result = splitter.Split(file, outputLegal, outputLetter);
                },
                () =>
                {
                    if (LicenseManager.ApplicationEdition == LicenseManager.Edition.Pro)
                    {
                        string destReport = OutputPathGenerator.GetStackingReportOutput(file.Path);
                        SummaryReportGenerator reportGenerator = new SummaryReportGenerator();
                        // The report needs the selection, so it is written before selectedFiles is
                        // cleared.
                        reportGenerator.GenerateStackingReport(selectedFiles, result, destReport);
                        result.ReportPath = destReport;
                    }

                    selectedFiles.Clear();

                    view.SeparateComplete(result);
                    view.ToggleButtons();
                });
        }

        /// <summary>
        /// The callback is invoked only after a merge actually runs. When the destination is
        /// rejected, the error path ends the operation itself with MergeComplete(null).
        /// </summary>
        private void Merge(PdfFile[] files, string destination, Action<PdfProcessingResult> completed)
        {
            // The check compares the destination with source paths by exact string, before the
            // destination is rewritten below.
            if (files.Select(s => s.Path).Contains(destination))
            {
                view.ShowError("Destination file cannot be in the source files. Please choose another file.");
                view.MergeComplete(null);
                selectedFiles.Clear();
                view.ToggleButtons();
                return;
            }

            // For example, C:\out\a.pdf becomes C:\out\a_{0}_MERGED_pages.pdf. The placeholder is
            // not filled here; the string goes to merger.Merge as is.
            destination = OutputPathGenerator.GetMergeOutput(destination);

            SynchronizationContext context = SynchronizationContext.Current;
            PdfProcessor merger = new PdfProcessor
            {
                ReportProgress = p => context.Post(d => view.ReportProgress(p), null),
            };

            BackgroundWorkerAsyncExecutor executor = new BackgroundWorkerAsyncExecutor();
            PdfProcessingResult result = new PdfProcessingResult();
            executor.ExecuteAsync(
                () => result = merger.Merge(files, destination),
                () => completed.Invoke(result));
        }

        /// <summary>
        /// An empty or null destination, presumably from a cancelled dialog, returns before the
        /// view is told that a merge started.
        /// </summary>
        public void MergeClicked()
        {
            string destination = view.GetMergeDestination();
            if (string.IsNullOrEmpty(destination))
            {
                return;
            }
            view.StartMerge();

            Merge(
                selectedFiles.ToArray(),
                destination,
                result =>
                {
                    if (LicenseManager.ApplicationEdition == LicenseManager.Edition.Pro)
                    {
                        // Uses the destination the user chose, not the rewritten merge path, so
                        // C:\out\a.pdf gives C:\out\a_MERGED_REPORT.txt.
                        string destReport = OutputPathGenerator.GetMergeReportOutput(destination);
                        SummaryReportGenerator reportGenerator = new SummaryReportGenerator();
                        reportGenerator.GenerateMergeReport(selectedFiles, result, destReport);
                        result.ReportPath = destReport;
                    }

                    selectedFiles.Clear();

                    view.MergeComplete(result);
                    view.ToggleButtons();
                });
        }

        public void SeparateClicked()
        {
            // Splitting needs exactly one selected file; any other count does nothing.
            if (selectedFiles.Count != 1)
            {
                return;
            }

            view.StartSeparate();
            Separate(selectedFiles[0]);
        }

        public void MergeAndSeparateClicked()
        {
            string destination = view.GetMergeDestination();
            if (string.IsNullOrEmpty(destination))
            {
                return;
            }

            view.StartMergeAndSeparate();

            // Captured here, on the calling thread, because the split below is set up inside the
            // merge callback.
            var context = SynchronizationContext.Current;

            Merge(
                selectedFiles.ToArray(),
                destination,
                mergeResult =>
                {
                    PdfProcessor splitter = new PdfProcessor
                    {
                        ReportProgress = p => context.Post(d => view.ReportProgress(p), null),
                    };

                    BackgroundWorkerAsyncExecutor executor = new BackgroundWorkerAsyncExecutor();
                    // Split outputs are named after the user's destination, not after the merged
                    // file's path.
                    string outputLegal = OutputPathGenerator.GetLegalOutput(destination);
                    string outputLetter = OutputPathGenerator.GetLetterOutput(destination);

                    PdfProcessingResult result = new PdfProcessingResult();
                    executor.ExecuteAsync(
                        () => result = splitter.Split(new PdfFile(mergeResult.MergePath, null), outputLegal, outputLetter),
                        () =>
                        {
                            // Copied so that the single result passed to the view carries both the
                            // merged file and the split outputs.
                            result.MergePath = mergeResult.MergePath;

                            if (LicenseManager.ApplicationEdition == LicenseManager.Edition.Pro)
                            {
                                string destReport = OutputPathGenerator.GetStackingReportOutput(destination);
                                SummaryReportGenerator reportGenerator = new SummaryReportGenerator();
                                reportGenerator.GenerateStackingReport(selectedFiles, result, destReport);
                                result.ReportPath = destReport;
                            }

                            selectedFiles.Clear();

                            view.MergeAndSeparateComplete(result);
                            view.ToggleButtons();
                        });
                });
        }
    }

    class OutputPathGenerator
    {
        /// <summary>
        /// This {0} is never replaced. The prefix is passed as a format argument rather than as the
        /// format string, so it stays literal in the returned path.
        /// </summary>
        private const string SeparatedInto = "_separated_into_{0}_";

        public static string GetLegalOutput(string file)
        {
            // For example, C:\docs\scan.pdf gives C:\docs\scan_separated_into_{0}_LEGAL_pages.pdf.
            string prefix = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + SeparatedInto);
            return string.Format("{0}LEGAL_pages.pdf", prefix);
        }

        public static string GetLetterOutput(string file)
        {
            string prefix = Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + SeparatedInto);
            return string.Format("{0}LETTER_pages.pdf", prefix);
        }

        public static string GetMergeOutput(string destination)
        {
            return Path.Combine(Path.GetDirectoryName(destination), Path.GetFileNameWithoutExtension(destination) + "_{0}_MERGED_pages.pdf");
        }

        public static string GetStackingReportOutput(string file)
        {
            // For example, C:\docs\scan.pdf gives C:\docs\scan_STACKING_ORDER_REPORT.txt, in the
            // source's directory.
            return Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_STACKING_ORDER_REPORT.txt");
        }

        public static string GetMergeReportOutput(string file)
        {
            return Path.Combine(Path.GetDirectoryName(file), Path.GetFileNameWithoutExtension(file) + "_MERGED_REPORT.txt");
        }
    }
}
