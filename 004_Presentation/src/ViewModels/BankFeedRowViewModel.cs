/*
 * Holds one grid row of a serial number, a caption, an Excel column and a component name, and
 * raises a change notice on every set. It validates through IDataErrorInfo, and every rule applies
 * only when Caption has non-whitespace text. A long caption is rejected, and a caption makes
 * ExcelCol and ComponentName required. Error is always empty, so messages come only from the
 * per-column indexer.
 */
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace Presentation.ViewModels
{
    public class BankFeedRowViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises a notice
        /// for itself without passing a string.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        private int _sn;
        public int SN { get => _sn; set { _sn = value; onPropertyChanged(); } }
        private string _caption = null!;
        public string Caption { get => _caption; set { _caption = value; onPropertyChanged(); } }
        private string _excelCol = null!;
        public string ExcelCol { get => _excelCol; set { _excelCol = value; onPropertyChanged(); } }
        private string _componentName = null!;
        public string ComponentName { get => _componentName; set { _componentName = value; onPropertyChanged(); } }

        public string Error => string.Empty;

        /// <summary>
        /// Returns an empty string for a valid column and for any column name not listed, which the
        /// binding treats as no error.
        /// </summary>
        public string this[string columnName]
        {
            get {
                string result = string.Empty;
                switch (columnName)
                {
                    case "Caption":
                        // A 41-character caption gets the message. A caption of 50 spaces gets
                        // none, because IsNullOrWhiteSpace short-circuits the length check.
                        if (string.IsNullOrWhiteSpace(Caption) == false && Caption.Length > 40) 
                            result = "Caption cannot exceed 40 characters.";
                break;
                    case "ExcelCol":
                        // The rule reads Caption, so an empty ExcelCol is an error only while a
                        // caption is present.
                        if (string.IsNullOrWhiteSpace(Caption) == false && string.IsNullOrWhiteSpace(ExcelCol))
                            result = "Excel Col. is required when Caption is specified.";
                break;
                    case "ComponentName":
                        if (string.IsNullOrWhiteSpace(Caption) == false && string.IsNullOrWhiteSpace(ComponentName))
                            result = "Component Name is required when Caption is specified.";
                break;
                }
                return result;
            }
        }
    }
}
