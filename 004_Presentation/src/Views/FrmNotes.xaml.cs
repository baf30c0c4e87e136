/*
 * Hosts a notes editor bound to its view model and enforces two of its settings on TxtNotes:
 * IsReadOnly blocks keys, typed text and pastes, and a positive MaxCharPerLine breaks lines at
 * that length both while typing and when pasting. Plain F2 runs the view model's OkCommand, and
 * focus starts in the notes box once the page has loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.Models;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Interaction logic for FrmNotes.xaml
    /// </summary>
    public partial class FrmNotes : Page
    {
        // Fields(s)----------------------------->

        private FrmNotesViewModel vm;

        // Properties(s)-------------------------->

        public FrmNotesViewModel ViewModel => vm;

        // Constructor(s)-------------------------->

        public FrmNotes()
        {
            InitializeComponent();
            this.vm = new FrmNotesViewModel();
            this.DataContext = vm;
            ThemeManager.Attach(this);
            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        private void page_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // OkCommand runs only if CanExecute allows it, but plain F2 is always consumed so it
            // goes no further.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                if (vm.OkCommand?.CanExecute(null) == true)
                {
                    vm.OkCommand.Execute(null);
                }

                e.Handled = true;
            }
        }

        public FrmNotes(int mode, string name = "")
        {
            InitializeComponent();
            this.vm = new FrmNotesViewModel(mode, name);
            this.DataContext = vm;
            ThemeManager.Attach(this);
            this.Loaded += page_Loaded;
            this.PreviewKeyDown += page_PreviewKeyDown;
        }

        // Method(s)-------------------------->

        private void page_Loaded(object sender, RoutedEventArgs e)
        {
            TxtNotes.Focus();
        }

        private void TxtNotes_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            TextBox txt = sender as TextBox;

            if (txt == null)
            {
                return;
            }

            // In read-only mode every key is swallowed, including arrows and Home/End, so the
            // caret cannot be moved by keyboard either.
            if (vm != null && vm.IsReadOnly)
            {
                e.Handled = true;

                return;
            }

            // A missing view model or a MaxCharPerLine of 0 or less turns wrapping off and leaves
            // every key, Return included, to the TextBox's default handling.
            int maxChar = vm?.MaxCharPerLine ?? 0;

            if (maxChar <= 0)
            {
                return;
            }

            // Return is inserted by hand as Environment.NewLine at the caret; with the caret at 5,
            // the break goes in at 5 and the caret moves to 7, past both characters.
            if (e.Key == Key.Return)
            {
                int caretPos = txt.CaretIndex;

                txt.Text = txt.Text.Insert(caretPos, Environment.NewLine);
                txt.CaretIndex = caretPos + Environment.NewLine.Length;
                e.Handled = true;

                return;
            }

            // Editing, navigation, Shift, Caps Lock, Escape and function keys, plus any Ctrl
            // chord, never trigger a wrap.
            if (e.Key == Key.Back || e.Key == Key.Delete || e.Key == Key.Tab ||
                e.Key == Key.Left || e.Key == Key.Right || e.Key == Key.Up ||
                e.Key == Key.Down || e.Key == Key.Home || e.Key == Key.End ||
                e.Key == Key.PageUp || e.Key == Key.PageDown ||
                e.Key == Key.LeftShift || e.Key == Key.RightShift || e.Key == Key.CapsLock ||
                e.Key == Key.Escape || (e.Key >= Key.F1 && e.Key <= Key.F24) ||
                Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                return;
            }

            try
            {
                int caret = txt.CaretIndex;
                int lineIndex = txt.GetLineIndexFromCharacterIndex(caret);
                string lineText = txt.GetLineText(lineIndex);
                int len = lineText.TrimEnd('\r', '\n').Length;

                // The line length excludes its trailing break. With maxChar 40 and a 40-character
                // line, a break is inserted at the caret before the key's character arrives, so
                // that character starts a new line; a caret mid-line splits the line there. A
                // selection skips this because the typed character replaces it.
                if (len >= maxChar && txt.SelectedText.Length == 0)
                {
                    int insertAt = txt.CaretIndex;

                    txt.Text = txt.Text.Insert(insertAt, Environment.NewLine);
                    txt.CaretIndex = insertAt + Environment.NewLine.Length;
                }
            }
            catch { }
        }

        private void TxtNotes_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            if (vm != null && vm.IsReadOnly)
            {
                e.Handled = true;
            }
        }

        private void TxtNotes_Pasting(object sender, DataObjectPastingEventArgs e)
        {
            if (vm != null && vm.IsReadOnly)
            {
                // CancelCommand stops the paste entirely, so nothing from the clipboard reaches a
                // read-only note.
                e.CancelCommand();

                return;
            }

            int maxChar = vm?.MaxCharPerLine ?? 0;

            if (maxChar <= 0)
            {
                return;
            }

            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                string pasteText = (string)e.DataObject.GetData(typeof(string));

                if (!string.IsNullOrEmpty(pasteText))
                {
                    // CRLF is listed before CR and LF so a Windows line break splits once instead
                    // of leaving an extra empty entry.
                    string[] lines = pasteText.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);
                    var wrapped = new System.Collections.Generic.List<string>();

                    foreach (var line in lines)
                    {
                        string rest = line;

                        if (rest.Length == 0)
                        {
                            wrapped.Add(string.Empty);

                            continue;
                        }

                        // Each line is cut into chunks of at most maxChar; with maxChar 10, a
                        // 25-character line becomes 10, 10 and 5 characters, while empty lines
                        // stay as empty entries so blank lines survive.
                        while (rest.Length > 0)
                        {
                            int take = Math.Min(rest.Length, maxChar);

                            wrapped.Add(rest.Substring(0, take));
                            rest = rest.Substring(take);
                        }
                    }

                    string newText = string.Join(Environment.NewLine, wrapped);
                    // A new DataObject holding only Unicode text replaces the original, so the
                    // TextBox pastes the wrapped version and any other clipboard formats are
                    // dropped.
                    var newData = new DataObject();

                    newData.SetData(DataFormats.UnicodeText, newText);
                    e.DataObject = newData;
                }
            }
        }
    }
}
