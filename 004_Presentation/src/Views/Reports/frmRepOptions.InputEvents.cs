/*
 * Handles input events for the report options form. Checkbox clicks show, hide or enable dependent
 * options. The key and mouse handlers move focus and filter numeric text. Enter on a checkbox
 * flips it and raises Click, so the same dependency logic runs as for a mouse click. Enter on a
 * text box moves focus on and opens a combo box if one receives focus.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Presentation.ViewModels.Reports;

namespace Presentation.Views.Reports
{
    public partial class frmRepOptions : UserControl
    {
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (sender is not CheckBox cb) return;
            if (cb.DataContext is not RepOptionControlInfo info) return;

            // Each listed option id shows or hides one dependent option id using the checkbox's
            // BoolValue; option 252 is driven by both 120 and 403, so whichever was clicked last
            // decides.
            if (info.OptionId == 119) setOptionVisibility(251, info.BoolValue);
            else if (info.OptionId == 120) setOptionVisibility(252, info.BoolValue);
            else if (info.OptionId == 124) setOptionVisibility(260, info.BoolValue);
            else if (info.OptionId == 125) setOptionVisibility(261, info.BoolValue); 
            else if (info.OptionId == 144) setOptionVisibility(285, info.BoolValue);
            else if (info.OptionId == 145) setOptionVisibility(286, info.BoolValue);

            if (info.OptionId == 149)
            {
                var privNotesDescCl = _repOptionsVM?.OptionControls?.FirstOrDefault(c => c.OptionId == 205);
                if (privNotesDescCl is not null) privNotesDescCl.IsEnabled = info.BoolValue;
            }

            // With a null view model or RepOpt the comparisons are false, so this applies only for
            // report ids 3801 and 3870.
            if (info.OptionId == 402 && (_repOptionsVM?.RepOpt?.RepID == 3801 || _repOptionsVM?.RepOpt?.RepID == 3870))
                setOptionVisibility(306, info.BoolValue);

            if (info.OptionId == 403 && (_repOptionsVM?.RepOpt?.RepID == 3801 || _repOptionsVM?.RepOpt?.RepID == 3870))
                setOptionVisibility(252, info.BoolValue);

            if (info.OptionId == 156) setOptionVisibility(610, info.BoolValue);
        }

        private void TextBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                (sender as UIElement)?.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));

                // Queued at Input priority so it runs after the focus move settles and sees the
                // newly focused element.
                Dispatcher.BeginInvoke(new Action(() =>
                {
                    if (Keyboard.FocusedElement is ComboBox cb)
                    {
                        cb.IsDropDownOpen = true;
                    }
                }), System.Windows.Threading.DispatcherPriority.Input);
                
                e.Handled = true;
            }
            else if (e.Key == Key.Tab)
            {
                // Tab skips the remaining options and jumps straight to the apply button.
                ApplyButton.Focus();
                e.Handled = true;
            }
        }

        private void NumericTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (sender is TextBox tb)
            {
                tb.SelectAll();
            }
        }

        private void NumericTextBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (sender is TextBox tb && !tb.IsKeyboardFocusWithin)
            {
                // Swallowing the first click stops it from placing the caret, so the SelectAll
                // done on focus survives.
                e.Handled = true;
                tb.Focus();
            }
        }

        private void NumericTextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TextBox tb = (TextBox)sender;
            // Builds the text as it would look after the keystroke: "12" with the caret at 1 and
            // input "5" gives "152".
            string futureText = tb.Text.Remove(tb.SelectionStart, tb.SelectionLength).Insert(tb.SelectionStart, e.Text);

            // Allows an optional leading minus, digits and at most one dot; typing "." after "1.2"
            // fails the match and is blocked.
            Regex regex = new Regex(@"^-?\d*\.?\d*$");
            e.Handled = !regex.IsMatch(futureText);
        }

        private void CheckBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (sender is CheckBox cb && cb.IsEnabled)
                {
                    cb.IsChecked = !cb.IsChecked;
                    // Setting IsChecked does not raise Click, so it is raised here by hand to run
                    // CheckBox_Click.
                    cb.RaiseEvent(new RoutedEventArgs(CheckBox.ClickEvent));
                    e.Handled = true;
                }
            }
        }
    }
}
