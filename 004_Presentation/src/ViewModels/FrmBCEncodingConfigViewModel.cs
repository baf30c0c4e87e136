/*
 * Edits an eleven-entry substitution map, with one entry for each digit 0–9 and one for the
 * decimal point, and returns it to the host through events. The constructor fills the eleven
 * fields from an existing list. Save checks that every entry is filled and returns the first
 * character of each. Quit raises Cancelled without returning anything.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Encoding mapping configuration: the 0-9 / decimal-point substitution characters
    /// used when a bar code has to be encoded as alphabets.
    /// </summary>
    public class FrmBCEncodingConfigViewModel : ViewModelBase
    {
        /// <summary>
        /// The eleven fields map by position to the list: indexes 0–9 are the digits and index 10
        /// is the decimal point.
        /// </summary>
        private string _code0;
        private string _code1;
        private string _code2;
        private string _code3;
        private string _code4;
        private string _code5;
        private string _code6;
        private string _code7;
        private string _code8;
        private string _code9;
        private string _codeDecimal;

        public FrmBCEncodingConfigViewModel(List<string> existingMap)
        {
            SaveCommand = new RelayCommand(_ => onSave());
            QuitCommand = new RelayCommand(_ => Cancelled?.Invoke(this, EventArgs.Empty));
            loadExisting(existingMap);
        }

        /// <summary>Fired on Save with the 11-character substitution map.</summary>
        public event EventHandler<List<string>> Completed;

        /// <summary>Fired on Quit (cancel).</summary>
        public event EventHandler Cancelled;

        public ICommand SaveCommand { get; }
        public ICommand QuitCommand { get; }

        public string Code0 { get => _code0; set => SetProperty(ref _code0, value); }
        public string Code1 { get => _code1; set => SetProperty(ref _code1, value); }
        public string Code2 { get => _code2; set => SetProperty(ref _code2, value); }
        public string Code3 { get => _code3; set => SetProperty(ref _code3, value); }
        public string Code4 { get => _code4; set => SetProperty(ref _code4, value); }
        public string Code5 { get => _code5; set => SetProperty(ref _code5, value); }
        public string Code6 { get => _code6; set => SetProperty(ref _code6, value); }
        public string Code7 { get => _code7; set => SetProperty(ref _code7, value); }
        public string Code8 { get => _code8; set => SetProperty(ref _code8, value); }
        public string Code9 { get => _code9; set => SetProperty(ref _code9, value); }
        public string CodeDecimal { get => _codeDecimal; set => SetProperty(ref _codeDecimal, value); }

        private void loadExisting(List<string> map)
        {
            try
            {
                // The fixed eleven-slot array means a null map, or one shorter than eleven, leaves
                // the missing slots null, and entries past index 10 are ignored; e.g. a
                // three-entry list fills only Code0–Code2.
                var existing = new string[11];
                if (map != null)
                {
                    for (var i = 0; i < 11 && i < map.Count; i++)
                        existing[i] = map[i];
                }

                // Assigned through the properties so each field raises its change notification.
                Code0 = existing[0];
                Code1 = existing[1];
                Code2 = existing[2];
                Code3 = existing[3];
                Code4 = existing[4];
                Code5 = existing[5];
                Code6 = existing[6];
                Code7 = existing[7];
                Code8 = existing[8];
                Code9 = existing[9];
                CodeDecimal = existing[10];
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmBCEncodingConfigViewModel.loadExisting", $"error : {ex.Message}", ex);
            }
        }

        private void onSave()
        {
            try
            {
                var raw = new[] { Code0, Code1, Code2, Code3, Code4, Code5, Code6, Code7, Code8, Code9, CodeDecimal };
                for (var i = 0; i < raw.Length; i++)
                {
                    // Checks the digits 0 to 9 first and then the decimal point, stopping at the
                    // first blank entry, so only one warning shows per Save.
                    if (string.IsNullOrWhiteSpace(raw[i]))
                    {
                        // Index 10 is the decimal-point slot, so the warning names it instead of
                        // showing "10".
                        var label = i < 10 ? i.ToString() : "Decimal (.)";
                        PopupService.Instance.ShowWarning(
                            "Encoding", $"The substitution character for '{label}' is required.", null);
                        return;
                    }
                }

                // Use only the first character of each entry.
                var map = new List<string>(11);
                // Every entry has already passed the blank check, so Substring(0, 1) always has a
                // character to take. "AB" is saved as "A", and " X" is saved as a single space.
                foreach (var entry in raw)
                    map.Add(entry.Substring(0, 1));

                // Completed receives eleven one-character strings in the same order as the loaded
                // list.
                Completed?.Invoke(this, map);
            }
            catch (Exception ex)
            {
                Controller.Helpers.CommonFnc.logErrorToFile(
                    "FrmBCEncodingConfigViewModel.onSave", $"error : {ex.Message}", ex);
                PopupService.Instance.ShowError("Encoding", "Could not save the encoding configuration.", null);
            }
        }
    }
}
