/*
 * Builds a WPF page that asks for the dates a report declares, creating one captioned date box per
 * chosen option and handing the result back through Values and the RequestClose event. The
 * constructor picks single-date or range mode and calls buildRows, which asks addRow to append a
 * divider, caption and QuaraNex box for each option present in the report's list. Enter, F2 and
 * the OK button lead to confirm, which commits every box, rejects empty or invalid dates, and
 * checks that ending dates are not before starting dates. Only after all checks pass does confirm
 * copy the dates into Values and raise RequestClose with true; Escape and the close button raise
 * it with false and leave Values as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using Controller.DTOs;
using Controller.Helpers;
using Presentation.Commands;
using Presentation.Controls;
using Presentation.Services;

namespace Presentation.Views.Reports
{
    /// <summary>
    /// Date prompt for Excel reports. Shows the report's declared date options, either as a
    /// From/To range or as a single date.
    /// </summary>
    public partial class FrmRepDateOptions : Page
    {
        /// <summary>
        /// Order in which range mode appends the remaining rows after the From/To pair; addRow
        /// accepts exactly these six ids and returns false for any other.
        /// </summary>
        private static readonly int[] DateOptions = { OptionRepConstant.StartDate, OptionRepConstant.EndDate, OptionRepConstant.RepDate,
            OptionRepConstant.AnyStartDate, OptionRepConstant.AnyEndDate, OptionRepConstant.AnyRepDate };

        // Priority for single-date mode.
        private static readonly int[] SingleDatePriority = { OptionRepConstant.RepDate, OptionRepConstant.AnyRepDate, OptionRepConstant.EndDate, OptionRepConstant.AnyEndDate, OptionRepConstant.StartDate, OptionRepConstant.AnyStartDate };

        /// <summary>
        /// Supplies the stored dates and custom captions; when it is null no rows are built, so
        /// HasFields is false.
        /// </summary>
        private readonly RepOptionsDTO _repOpt;
        private readonly List<int> _options;
        /// <summary>
        /// Used by addRow for start-type options whose stored date is DateTime.MinValue;
        /// _fallbackTo covers every other option.
        /// </summary>
        private readonly DateTime _fallbackFrom;
        private readonly DateTime _fallbackTo;
        private readonly bool _dualMode;
        /// <summary>
        /// Rows in display order; a row's index is also its box's TabIndex and drives Enter
        /// navigation and the order in which validation reports errors.
        /// </summary>
        private readonly List<DateFieldRow> _rows = new List<DateFieldRow>();

        /// <summary>
        /// The page does not close itself: true follows a successful confirm, false follows Escape
        /// or the close button.
        /// </summary>
        public event EventHandler<bool> RequestClose;

        /// <summary>True when the options page has at least one date field to show.</summary>
        public bool HasFields => _rows.Count > 0;

        /// <summary>Collected dates keyed by option id (OptionRepConstant.*); valid after a confirmed close.</summary>
        public Dictionary<int, DateTime> Values { get; } = new Dictionary<int, DateTime>();

        /// <summary>
        /// Ties an option id to its input box and to the caption reused in error messages.
        /// </summary>
        private sealed class DateFieldRow
        {
            public int OptionId;
            public string Label;
            public QuaraNex Box;
        }

        public FrmRepDateOptions(RepOptionsDTO repOpt, List<int> options, bool singleDate, DateTime fallbackFrom, DateTime fallbackTo)
        {
            // Must run before buildRows, because addRow adds to FieldsPanel and looks up resources
            // on this page.
            InitializeComponent();
            ThemeManager.Attach(this);
            _repOpt = repOpt;
            // With a null list every addRow call returns false, so the page shows no rows.
            _options = options ?? new List<int>();
            _fallbackFrom = fallbackFrom;
            _fallbackTo = fallbackTo;
            // In range mode with a Report Date declared, the ending option is captioned "Ending Date".
            _dualMode = !singleDate && _options.Contains(OptionRepConstant.RepDate);

            if (_repOpt != null)
            {
                buildRows(singleDate);
            }

            BtnOk.MainCommand = new RelayCommand(_ => confirm(), null);
            PreviewKeyDown += FrmRepDateOptions_PreviewKeyDown;
            Loaded += FrmRepDateOptions_Loaded;
        }

        /// <summary>
        /// In single mode, for options {EndDate, StartDate}, neither RepDate nor AnyRepDate is
        /// declared, so EndDate is the first hit and is the only row.
        /// </summary>
        private void buildRows(bool singleDate)
        {
            if (singleDate)
            {
                // Single-date mode: exactly ONE field — the first declared option in priority order.
                foreach (int opt in SingleDatePriority)
                {
                    if (addRow(opt))
                    {
                        return;
                    }
                }
                return;
            }

            // Range mode: one From plus one To, then the remaining declared options except Report Date.
            // When the "Any" range is used, the plain Starting/Ending Date rows are left out.
            int fromOpt;
            int toOpt;
            // The return values of these addRow calls are ignored, so if the resolved From or To
            // is not declared it is skipped and fewer than two range rows can appear.
            ResolveRangeOptions(_options, out fromOpt, out toOpt);
            // Example: options {AnyStartDate, EndDate, RepDate} give From AnyStartDate and To
            // EndDate; the loop then skips StartDate because anyRange is true, skips EndDate and
            // RepDate, and finds AnyEndDate and AnyRepDate undeclared.
            bool anyRange = fromOpt == OptionRepConstant.AnyStartDate;
            addRow(fromOpt);
            addRow(toOpt);
            foreach (int opt in DateOptions)
            {
                if (opt == fromOpt || opt == toOpt || opt == OptionRepConstant.RepDate)
                {
                    continue;
                }
                if (anyRange && (opt == OptionRepConstant.StartDate || opt == OptionRepConstant.EndDate))
                {
                    continue;
                }
                addRow(opt);
            }
        }

        /// <summary>
        /// Picks the From/To pair from a report's declared options:
        ///   - From = Any Starting Date if declared, else Starting Date;
        ///   - To = Ending Date when From is Starting Date; otherwise Any Ending Date if present,
        ///     else Ending Date if present, else Any Report Date.
        /// </summary>
        public static void ResolveRangeOptions(List<int> options, out int fromOpt, out int toOpt)
        {
            bool any = options != null && options.Contains(OptionRepConstant.AnyStartDate);
            fromOpt = any ? OptionRepConstant.AnyStartDate : OptionRepConstant.StartDate;
            if (!any)
            {
                toOpt = OptionRepConstant.EndDate;
            }
            else if (options.Contains(OptionRepConstant.AnyEndDate))
            {
                toOpt = OptionRepConstant.AnyEndDate;
            }
            else if (options.Contains(OptionRepConstant.EndDate))
            {
                toOpt = OptionRepConstant.EndDate;
            }
            else
            {
                // This fallback is not checked against the list, so for options {AnyStartDate} To
                // becomes AnyRepDate, which addRow then drops.
                toOpt = OptionRepConstant.AnyRepDate;
            }
        }

        /// <summary>
        /// Returns true only when the option is declared and known. The box starts with the stored
        /// date, then the fallback date, then today.
        /// </summary>
        private bool addRow(int optionId)
        {
            if (!_options.Contains(optionId))
            {
                return false;
            }

            string caption;
            DateTime value;
            DateTime defaultValue = _fallbackTo;

            switch (optionId)
            {
                case OptionRepConstant.StartDate:
                    caption = label(_repOpt.strStartDate, "Starting Date");
                    value = _repOpt.StartDate;
                    defaultValue = _fallbackFrom;
                    break;
                case OptionRepConstant.EndDate:
                    caption = _dualMode ? "Ending Date" : label(_repOpt.strEndDate, "Ending Date");
                    value = _repOpt.EndDate;
                    break;
                case OptionRepConstant.RepDate:
                    caption = label(_repOpt.strRepDate, "Report Date");
                    value = _repOpt.RepDate;
                    break;
                case OptionRepConstant.AnyStartDate:
                    caption = label(_repOpt.strAnyStartDate, "Starting Date");
                    value = _repOpt.AnyStartDate;
                    defaultValue = _fallbackFrom;
                    break;
                case OptionRepConstant.AnyEndDate:
                    caption = label(_repOpt.strAnyEndDate, "Ending Date");
                    value = _repOpt.AnyEndDate;
                    break;
                case OptionRepConstant.AnyRepDate:
                    caption = label(_repOpt.strAnyRepDate, "Report Date");
                    value = _repOpt.AnyRepDate;
                    break;
                default:
                    return false;
            }

            if (value == DateTime.MinValue)
            {
                value = defaultValue;
            }
            // Example: RepDate stored as MinValue with _fallbackTo also MinValue ends up as
            // DateTime.Today.
            if (value == DateTime.MinValue)
            {
                value = DateTime.Today;
            }

            // Dividers go only between rows, never before the first one.
            if (FieldsPanel.Children.Count > 0)
            {
                Rectangle divider = new Rectangle
                {
                    Height = 1,
                    HorizontalAlignment = HorizontalAlignment.Stretch
                };
                divider.SetResourceReference(Shape.FillProperty, "ThmDivider");
                FieldsPanel.Children.Add(divider);
            }

            QuaraNex dateBox = new QuaraNex
            {
                BoxType = 2,
                MaxChar = 10,
                Hint = "dd-MM-yyyy",
                TabIndex = _rows.Count
            };
            dateBox.DateVal = value;

            StackPanel row = new StackPanel { Margin = new Thickness(16) };
            row.Children.Add(new TextBlock
            {
                Text = caption,
                Margin = new Thickness(0, 0, 0, 6),
                Style = (Style)FindResource("PopUpFormFont")
            });
            row.Children.Add(dateBox);
            FieldsPanel.Children.Add(row);

            _rows.Add(new DateFieldRow { OptionId = optionId, Label = caption, Box = dateBox });
            return true;
        }

        private static string label(string fromRepOpt, string fallback)
        {
            // Non-blank custom captions are trimmed; blank ones fall back to the fixed English
            // caption.
            return !CommonFnc.BlankStr(fromRepOpt) ? fromRepOpt.Trim() : fallback;
        }

        private void FrmRepDateOptions_Loaded(object sender, RoutedEventArgs e)
        {
            QuaraNex first = _rows.FirstOrDefault()?.Box;
            if (first == null)
            {
                return;
            }
            // Focus is posted at Input priority so it runs after the page has finished loading; a
            // page with no rows gets no focus call.
            Dispatcher.BeginInvoke(new Action(() => first.Focus()), DispatcherPriority.Input);
        }

        /// <summary>
        /// PreviewKeyDown tunnels, so these keys are handled here before the date boxes receive
        /// them.
        /// </summary>
        private void FrmRepDateOptions_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                e.Handled = true;
                close(false);
                return;
            }
            // F2 confirms only when no modifier key is held.
            if (e.Key == Key.F2 && Keyboard.Modifiers == ModifierKeys.None)
            {
                e.Handled = true;
                confirm();
                return;
            }
            if (e.Key == Key.Return)
            {
                e.Handled = true;
                // -1 when focus is outside every box; that case, like the last row, confirms
                // instead of moving focus.
                int i = _rows.FindIndex(r => r.Box.IsKeyboardFocusWithin);
                if (i >= 0 && i < _rows.Count - 1)
                {
                    _rows[i + 1].Box.Focus();
                }
                else
                {
                    confirm();
                }
            }
        }

        private void confirm()
        {
            // Force the boxes to commit their values before reading.
            foreach (DateFieldRow row in _rows)
            {
                row.Box.UpdateTextBoxVals();
            }
            clearError();

            // Dates collect in a local dictionary so a failed confirm leaves Values unchanged.
            Dictionary<int, DateTime> entered = new Dictionary<int, DateTime>();
            foreach (DateFieldRow row in _rows)
            {
                DateTime value = row.Box.DateVal;
                // MinValue is treated as empty or invalid input; checking stops at the first such
                // row in display order and focuses it.
                if (value == DateTime.MinValue)
                {
                    showError(row, row.Label + " is not a valid date.");
                    return;
                }
                entered[row.OptionId] = value;
            }

            // The plain and Any pairs are checked separately, so a mixed pair such as AnyStartDate
            // with EndDate is not compared by either check.
            if (!checkOrder(entered, OptionRepConstant.StartDate, OptionRepConstant.EndDate))
            {
                return;
            }

            if (!checkOrder(entered, OptionRepConstant.AnyStartDate, OptionRepConstant.AnyEndDate))
            {
                return;
            }

            // Clearing first removes ids left over from an earlier confirm that has no row now.
            Values.Clear();
            foreach (KeyValuePair<int, DateTime> kv in entered)
            {
                Values[kv.Key] = kv.Value;
            }
            close(true);
        }

        /// <summary>
        /// Ensures the "To" date is not before the "From" date.
        /// </summary>
        private bool checkOrder(Dictionary<int, DateTime> entered, int startOpt, int endOpt)
        {
            // A pair with either date absent passes. Example: start 10-03-2024 and end 05-03-2024
            // fails with focus on the end row, while equal dates pass.
            if (!entered.ContainsKey(startOpt) || !entered.ContainsKey(endOpt))
            {
                return true;
            }
            if (entered[endOpt] >= entered[startOpt])
            {
                return true;
            }
            // If no row matches endOpt, FirstOrDefault yields null and showError only shows the
            // message.
            showError(_rows.FirstOrDefault(r => r.OptionId == endOpt), "Ending date should not be before the starting date.");
            return false;
        }

        private void showError(DateFieldRow row, string message)
        {
            TxtError.Text = message;
            TxtError.Visibility = Visibility.Visible;
            if (row?.Box != null)
            {
                // Focus is posted rather than set directly, matching the deferred focus used on
                // load.
                Dispatcher.BeginInvoke(new Action(() => row.Box.Focus()), DispatcherPriority.Input);
            }
        }

        private void clearError()
        {
            TxtError.Text = string.Empty;
            TxtError.Visibility = Visibility.Collapsed;
        }

        private void close(bool confirmed)
        {
            // With no subscriber this does nothing and the page stays open.
            RequestClose?.Invoke(this, confirmed);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            close(false);
        }
    }
}
