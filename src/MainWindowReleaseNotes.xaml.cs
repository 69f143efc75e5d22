/*
 * Displays the release notes stored in ReleaseNotes/releasenotes.txt under the application
 * directory. LoadReleaseNotes runs on load and whenever a filter control changes. Each time, it
 * rereads the file, splits it into versions with ExtractAllReleaseNotes, keeps final releases (and
 * pre-releases if chosen), limits the count, converts each note's Markdown with Markdig, and joins
 * them under bold titles. Closing the window disposes it, which clears the viewer and unsubscribes
 * the Closed handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Markdig.Wpf;

namespace ASADedicatedManager
{
    public partial class MainWindowReleaseNotes : Window, IDisposable
    {
        private bool disposed = false;

        public MainWindowReleaseNotes()
        {
            InitializeComponent();
            this.Closed += MainWindowReleaseNotes_Closed;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Turning on "show all" disables the count selector, because the count is ignored in
            // that mode.
            notesCountComboBox.IsEnabled = !showAllNotesCheckBox.IsChecked.Value;
            LoadReleaseNotes();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            LoadReleaseNotes();
        }

        private void ComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            LoadReleaseNotes();
        }

        private void LoadReleaseNotes()
        {
            // These handlers can be raised while the XAML is still loading, before the viewer
            // exists, so nothing is done until it is there.
            if (markdownViewer == null)
                return;

            try
            {
                string filePath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ReleaseNotes", "releasenotes.txt");

                if (System.IO.File.Exists(filePath))
                {
                    string content = System.IO.File.ReadAllText(filePath);
                    bool includePreRelease = showPreReleaseCheckBox.IsChecked ?? false;
                    bool showAllNotes = showAllNotesCheckBox.IsChecked ?? false;
                    // The count is parsed from the selected item's text. A missing selection or
                    // non-numeric text throws, and the catch below turns that into an error
                    // message in the viewer.
                    int notesToShow = int.Parse((notesCountComboBox.SelectedItem as ComboBoxItem).Content.ToString());

                    var releaseNotes = ExtractAllReleaseNotes(content, includePreRelease);
                    // Take keeps the first N notes in file order. For example, N = 3 against five
                    // matching notes shows the first three.
                    var notesToDisplay = showAllNotes ? releaseNotes : releaseNotes.Take(notesToShow).ToArray();

                    FlowDocument combinedDocument = new FlowDocument();
                    List<Block> combinedBlocks = new List<Block>();

                    // Each note adds a bold title paragraph followed by the blocks of its own
                    // Markdown document, so the combined document keeps the file's order.
                    foreach (var (title, text) in notesToDisplay)
                    {
                        FlowDocument releaseDocument = Markdig.Wpf.Markdown.ToFlowDocument(text);
                        Paragraph titleParagraph = new Paragraph(new Run(title))
                        {
                            FontWeight = FontWeights.Bold,
                            Margin = new Thickness(0, 10, 0, 5)
                        };

                        combinedBlocks.Add(titleParagraph);

                        foreach (var block in releaseDocument.Blocks)
                        {
                            combinedBlocks.Add(block);
                        }
                    }

                    foreach (var block in combinedBlocks)
                    {
                        combinedDocument.Blocks.Add(block);
                    }

                    markdownViewer.Document = combinedDocument;
                }
                else
                {
                    markdownViewer.Document = new FlowDocument(new Paragraph(new Run("Release notes not found.")));
                }
            }
            catch (Exception ex)
            {
                markdownViewer.Document = new FlowDocument(new Paragraph(new Run("Error loading release notes: " + ex.Message)));
            }
        }

        private (string Title, string Text)[] ExtractAllReleaseNotes(string content, bool includePreRelease)
        {
            // Each match runs from a "## Version x.y FINAL-RELEASE NOTE" or "PRE-RELEASE NOTE"
            // header up to the next "## Version" or the end of the text. Group 2 holds the body
            // after the header.
            string pattern = @"##\s*Version\s*[0-9.]+\s*(FINAL|PRE)-RELEASE NOTE([\s\S]*?)(?=##\s*Version|$)";
            var matches = Regex.Matches(content, pattern, RegexOptions.IgnoreCase);

            return matches.Cast<Match>()
                .Select(m => (
                    Title: m.Groups[0].Value.Split('\n')[0],
                    Text: m.Groups[2].Value.Trim()
                ))
                .Where(note => note.Title.IndexOf("FINAL", StringComparison.OrdinalIgnoreCase) >= 0 || (includePreRelease && note.Title.IndexOf("PRE", StringComparison.OrdinalIgnoreCase) >= 0))
                .ToArray();
        }

        private void MainWindowReleaseNotes_Closed(object sender, EventArgs e)
        {
            // Disposing when the window closes releases the FlowDocument held by the viewer.
            Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The disposed flag makes repeated calls, from Closed and from explicit Dispose, do
            // nothing.
            if (!disposed)
            {
                if (disposing)
                {
                    if (markdownViewer != null)
                    {
                        // Managed cleanup runs only for disposing == true. The finalizer path only
                        // sets the flag, because other objects may already be finalized.
                        markdownViewer.Document = null;
                    }
                    this.Closed -= MainWindowReleaseNotes_Closed;
                }
                disposed = true;
            }
        }

        ~MainWindowReleaseNotes()
        {
            Dispose(false);
        }
    }
}
