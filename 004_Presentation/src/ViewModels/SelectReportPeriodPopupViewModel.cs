/*
 * Holds the state of a popup that picks a reporting frequency and a start and end period, and
 * exposes the picks as 1-based StartIndex and EndIndex alongside EntryDone. The frequency decides
 * whether PeriodItems holds twelve months in April-to-March order or four quarters, unless
 * ForceMonthPeriodItems keeps the months. Every change of frequency runs rebuildPeriodItems, which
 * refills the list and resets both selections from the saved positions given to the constructor.
 * OkCommand checks that the start does not come after the end before closing, and CancelCommand
 * closes with EntryDone false.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using System.ComponentModel;

namespace Presentation.ViewModels
{
    public class SelectReportPeriodPopupViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// Month order starts in April, so positions compare in that order: "January" is 10 and
        /// "March" is 12.
        /// </summary>
        private static readonly string[] months = { "April", "May", "June", "July", "August", "September", "October", "November", "December", "January", "February", "March" };
        private static readonly string[] quarters = { "Ist", "IInd", "IIIrd", "IVth" };
        /// <summary>
        /// Saved 1-based positions. Values outside 1 to the list length fall back to the first item
        /// for start and the last item for end.
        /// </summary>
        private readonly int savedStartMonth;
        private readonly int savedEndMonth;
        private readonly int savedStartQuarter;
        private readonly int savedEndQuarter;

        private string selectedFrequency;
        private string selectedStart;
        private string selectedEnd;

        public bool ShowFrequencyOption { get; }

        /// <summary>
        /// When true, the Start/End pickers always show the 12 months, even if <see cref="SelectedFrequency"/>
        /// is "Quarterly".
        /// </summary>
        public bool ForceMonthPeriodItems { get; }

        public ObservableCollection<string> Frequencies { get; }
        public ObservableCollection<string> PeriodItems { get; }
        public bool EntryDone { get; private set; }

        public ICommand OkCommand { get; }
        public ICommand CancelCommand { get; }
        public event EventHandler RequestClose;

        public SelectReportPeriodPopupViewModel(bool showFrequencyOption, int initialFillingMode, int savedStartMonth, int savedEndMonth, int savedStartQuarter, int savedEndQuarter, bool forceMonthPeriodItems = false)
        {
            ShowFrequencyOption = showFrequencyOption;
            ForceMonthPeriodItems = forceMonthPeriodItems;
            this.savedStartMonth = savedStartMonth;
            this.savedEndMonth = savedEndMonth;
            this.savedStartQuarter = savedStartQuarter;
            this.savedEndQuarter = savedEndQuarter;

            Frequencies = new ObservableCollection<string> { "Monthly", "Quarterly" };
            PeriodItems = new ObservableCollection<string>();

            // Only mode 2 selects quarters; any other value starts as monthly.
            selectedFrequency = initialFillingMode == 2 ? "Quarterly" : "Monthly";
            rebuildPeriodItems();

            OkCommand = new RelayCommand(okExecute);
            CancelCommand = new RelayCommand(cancelExecute);
        }

        public string SelectedFrequency
        {
            get => selectedFrequency;
            set
            {
                // A value equal to the current one, ignoring case, returns early, so a repeated
                // assignment does not reset the selections.
                if (string.Equals(selectedFrequency, value, StringComparison.OrdinalIgnoreCase))
                    return;

                selectedFrequency = value;
                onPropertyChanged(nameof(SelectedFrequency));
                onPropertyChanged(nameof(IsMonthly));
                onPropertyChanged(nameof(StartLabel));
                onPropertyChanged(nameof(EndLabel));
                // Rebuilding puts both selections back at the saved positions, discarding what the
                // user picked under the previous frequency.
                rebuildPeriodItems();
            }
        }

        /// <summary>
        /// Drives the labels, the item list and the messages. IsFrequencyMonthly below reflects
        /// only the chosen frequency and ignores ForceMonthPeriodItems.
        /// </summary>
        public bool IsMonthly => ForceMonthPeriodItems || string.Equals(selectedFrequency, "Monthly", StringComparison.OrdinalIgnoreCase);

        public bool IsFrequencyMonthly => string.Equals(selectedFrequency, "Monthly", StringComparison.OrdinalIgnoreCase);

        public string StartLabel => IsMonthly ? "Start Month" : "Start Quarter";

        public string EndLabel => IsMonthly ? "End Month" : "End Quarter";

        public string SelectedStart
        {
            get => selectedStart;
            set
            {
                selectedStart = value;
                onPropertyChanged(nameof(SelectedStart));
            }
        }

        public string SelectedEnd
        {
            get => selectedEnd;
            set
            {
                selectedEnd = value;
                onPropertyChanged(nameof(SelectedEnd));
            }
        }

        /// <summary>
        /// 1-based position of the selection in PeriodItems, falling back to 1 when the text is not
        /// in the list. EndIndex falls back to the item count instead.
        /// </summary>
        public int StartIndex
        {
            get
            {
                int idx = PeriodItems.IndexOf(selectedStart);
                return idx >= 0 ? idx + 1 : 1;
            }
        }

        public int EndIndex
        {
            get
            {
                int idx = PeriodItems.IndexOf(selectedEnd);
                return idx >= 0 ? idx + 1 : PeriodItems.Count;
            }
        }

        private void rebuildPeriodItems()
        {
            var data = IsMonthly ? months : quarters;
            int savedStart = IsMonthly ? savedStartMonth : savedStartQuarter;
            int savedEnd = IsMonthly ? savedEndMonth : savedEndQuarter;

            PeriodItems.Clear();
            foreach (string item in data)
                PeriodItems.Add(item);

            // For example, savedStartMonth 3 selects "June" and savedEndQuarter 0 selects "IVth".
            int startIndex = savedStart > 0 && savedStart <= data.Length ? savedStart - 1 : 0;
            int endIndex = savedEnd > 0 && savedEnd <= data.Length ? savedEnd - 1 : data.Length - 1;

            SelectedStart = data[startIndex];
            SelectedEnd = data[endIndex];
        }

        private void okExecute()
        {
            // Rejects a start later than the end in list order. For example, start "February" (11)
            // with end "May" (2) shows a warning and keeps the popup open.
            if (StartIndex > EndIndex)
            {
                string message = IsMonthly
                    ? "Start Month cannot be greater than End Month."
                    : "Start Quarter cannot be greater than End Quarter.";

                PopupService.Instance.ShowWarning(
                    "Validation Error",
                    message);

                return;
            }

            EntryDone = true;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        private void cancelExecute()
        {
            EntryDone = false;
            RequestClose?.Invoke(this, EventArgs.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void onPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Error => null;

        /// <summary>
        /// Frequency is required only when the option is shown. Start and end must not be blank,
        /// and the message wording follows IsMonthly.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                switch (columnName)
                {
                    case nameof(SelectedFrequency):
                        if (ShowFrequencyOption && string.IsNullOrWhiteSpace(selectedFrequency))
                            return "Frequency is required";
                        break;

                    case nameof(SelectedStart):
                        if (string.IsNullOrWhiteSpace(selectedStart))
                            return IsMonthly ? "Start month is required" : "Start quarter is required";
                        break;

                    case nameof(SelectedEnd):
                        if (string.IsNullOrWhiteSpace(selectedEnd))
                            return IsMonthly ? "End month is required" : "End quarter is required";
                        break;
                }

                return null;
            }
        }
    }
}
