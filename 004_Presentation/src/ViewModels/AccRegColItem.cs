/*
 * Holds the data shapes for a field-selection view. AccRegColItem is an editable row whose seven
 * properties each raise PropertyChanged on every assignment, so bound views refresh.
 * FieldCategoryGroup groups AvailableField entries under a category name in an observable
 * collection that announces adds and removals. AvailableField has no change notification, so edits
 * to its properties after binding are not announced; it shares FldTypeCode and FldCode with
 * AccRegColItem.
 */
namespace Presentation.ViewModels
{
    using System.ComponentModel;
    using System.Collections.ObjectModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using Controller;

    public class AccRegColItem : INotifyPropertyChanged
    {
        private int _srNo;
        private string _fieldType;
        private string _fieldName;
        private int _fieldSize;
        private string _caption;
        private int _fldTypeCode;
        private int _fldCode;

        public int SrNo
        {
            get => _srNo;
            // The event is raised even when the new value equals the old one, and every other
            // setter here does the same.
            set { _srNo = value; onPropertyChanged(nameof(SrNo)); }
        }

        public string FieldType
        {
            get => _fieldType;
            set { _fieldType = value; onPropertyChanged(nameof(FieldType)); }
        }

        public string FieldName
        {
            get => _fieldName;
            set { _fieldName = value; onPropertyChanged(nameof(FieldName)); }
        }

        public int FieldSize
        {
            get => _fieldSize;
            set { _fieldSize = value; onPropertyChanged(nameof(FieldSize)); }
        }

        public string Caption
        {
            get => _caption;
            set { _caption = value; onPropertyChanged(nameof(Caption)); }
        }

        public int FldTypeCode
        {
            get => _fldTypeCode;
            set { _fldTypeCode = value; onPropertyChanged(nameof(FldTypeCode)); }
        }

        public int FldCode
        {
            get => _fldCode;
            set { _fldCode = value; onPropertyChanged(nameof(FldCode)); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Callers pass nameof explicitly, so the CallerMemberName default applies only when the
        /// argument is omitted; with no subscribers the null check makes the call do nothing.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null) =>
            PropertyChanged?.Invoke(this,
                new PropertyChangedEventArgs(name));
    }

    /// <summary>
    /// Represents a category group of available fields
    /// </summary>
    public class FieldCategoryGroup
    {
        public string CategoryName { get; set; }
        /// <summary>
        /// Getter-only and created at construction, so the reference never changes and is never
        /// null; callers fill it in place.
        /// </summary>
        public ObservableCollection<AvailableField> Fields { get; } = new ObservableCollection<AvailableField>();
    }

    /// <summary>
    /// Represents an available field
    /// </summary>
    public class AvailableField
    {
        public int FldTypeCode { get; set; }
        public int FldCode { get; set; }
        public string Name { get; set; }
        public string Caption { get; set; }
        public string Category { get; set; }
        public int DefaultSize { get; set; }
        /// <summary>
        /// Example: Category "Sales" and Name "Amount" give "[Sales] Amount"; a null or empty
        /// Category gives just Name.
        /// </summary>
        public string DisplayName => !string.IsNullOrEmpty(Category) ? $"[{Category}] {Name}" : Name;
    }
}
