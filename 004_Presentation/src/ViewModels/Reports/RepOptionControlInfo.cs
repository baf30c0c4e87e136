/*
 * Holds the bindable state of one report option control: its setup (label, control kind, position,
 * visibility, input limits, dropdown entries, button flags) and a set of typed value slots. Each
 * property setter stores into its backing field and then raises PropertyChanged under that
 * property's name, so bound views refresh. The constructor seeds defaults without raising any
 * events. No call order is required beyond constructing the object.
 */
using CrossCutting;
using Domain;
using Heimdall;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace Presentation.ViewModels.Reports
{
    /// <summary>
    /// Property setters have no equality check, so assigning the same value still raises
    /// PropertyChanged.
    /// </summary>
    public class RepOptionControlInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields are written directly only by the constructor; all other writes go through
        /// the properties, which notify listeners.
        /// </summary>
        private int m_OptionId;
        private string m_Label;
        private string m_Placeholder;
        private RepOptionControlType m_ControlType;
        private int m_Index;
        private bool m_IsVisible;
        private bool m_IsEnabled;
        private int m_MaxChar;
        private int m_MaxDecimal;
        /// <summary>
        /// DropdownItems starts as an empty list, but DropdownItemValues and ChoiceList start null.
        /// </summary>
        private List<string> m_DropdownItems;
        private List<int> m_DropdownItemValues;
        private string m_ChoiceList;
        private int m_MasterType;
        private int m_RecType;
        private bool m_HasBrowseButton;
        private bool m_HasConfigButton;
        private bool m_IsDefaultOption;
        private string m_PropertyName;
        private bool m_ShowAsDropdown;
        private bool m_ForceShowInFilter;
        private string m_StringValue;
        private int m_IntValue;
        private double m_DoubleValue;
        private bool m_BoolValue;
        /// <summary>
        /// Nullable, so a date control can hold "no date"; the other value slots default to 0,
        /// false or a null string.
        /// </summary>
        private DateTime? m_DateValue;
        private long m_LongValue;
        private bool m_ShowSlabPicker;

        // Bindable Properties
        public int OptionId { get => m_OptionId; set { m_OptionId = value; OnPropertyChanged(); } }
        public string Label { get => m_Label; set { m_Label = value; OnPropertyChanged(); } }      
        public string Placeholder { get => m_Placeholder; set { m_Placeholder = value; OnPropertyChanged(); } }
        public RepOptionControlType ControlType { get => m_ControlType; set { m_ControlType = value; OnPropertyChanged(); } }
        public int Index { get => m_Index; set { m_Index = value; OnPropertyChanged(); } }
        public bool IsVisible { get => m_IsVisible; set { m_IsVisible = value; OnPropertyChanged(); } }
        public bool IsEnabled { get => m_IsEnabled; set { m_IsEnabled = value; OnPropertyChanged(); } }
        public bool ShowSlabPicker { get => m_ShowSlabPicker; set { m_ShowSlabPicker = value; OnPropertyChanged(); } }
        public int MaxChar { get => m_MaxChar; set { m_MaxChar = value; OnPropertyChanged(); } }
        public int MaxDecimal { get => m_MaxDecimal; set { m_MaxDecimal = value; OnPropertyChanged(); } }
        /// <summary>
        /// Only replacing the whole list raises PropertyChanged; adding to or removing from the
        /// existing List&lt;string&gt; sends no notification.
        /// </summary>
        public List<string> DropdownItems { get => m_DropdownItems; set { m_DropdownItems = value; OnPropertyChanged(); } }
        public List<int> DropdownItemValues { get => m_DropdownItemValues; set { m_DropdownItemValues = value; OnPropertyChanged(); } }
        public string ChoiceList { get => m_ChoiceList; set { m_ChoiceList = value; OnPropertyChanged(); } }
        public int MasterType { get => m_MasterType; set { m_MasterType = value; OnPropertyChanged(); } }
        public int RecType { get => m_RecType; set { m_RecType = value; OnPropertyChanged(); } }
        public bool HasBrowseButton { get => m_HasBrowseButton; set { m_HasBrowseButton = value; OnPropertyChanged(); } }
        public bool HasConfigButton { get => m_HasConfigButton; set { m_HasConfigButton = value; OnPropertyChanged(); } }
        public bool IsDefaultOption { get => m_IsDefaultOption; set { m_IsDefaultOption = value; OnPropertyChanged(); } }
        public string PropertyName { get => m_PropertyName; set { m_PropertyName = value; OnPropertyChanged(); } }
        public bool ShowAsDropdown { get => m_ShowAsDropdown; set { m_ShowAsDropdown = value; OnPropertyChanged(); } }
        public bool ForceShowInFilter { get => m_ForceShowInFilter; set { m_ForceShowInFilter = value; OnPropertyChanged(); } }

        // Bindable Values
        public string StringValue { get => m_StringValue; set { m_StringValue = value; OnPropertyChanged(); } }
        /// <summary>
        /// Separate typed slots hold the control's current value; each one notifies on its own.
        /// </summary>
        public int IntValue { get => m_IntValue; set { m_IntValue = value; OnPropertyChanged(); } }
        public double DoubleValue { get => m_DoubleValue; set { m_DoubleValue = value; OnPropertyChanged(); } }
        public bool BoolValue { get => m_BoolValue; set { m_BoolValue = value; OnPropertyChanged(); } }
        public DateTime? DateValue { get => m_DateValue; set { m_DateValue = value; OnPropertyChanged(); } }
        public long LongValue { get => m_LongValue; set { m_LongValue = value; OnPropertyChanged(); } }

        public RepOptionControlInfo()
        {
            // Defaults: visible, enabled, up to 50 characters, 0 decimals, and an empty dropdown
            // list. They are set through the fields, so no PropertyChanged fires while
            // constructing.
            m_IsVisible = true;
            m_IsEnabled = true;
            m_MaxChar = 50;
            m_MaxDecimal = 0;
            m_DropdownItems = new List<string>();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// [CallerMemberName] fills in the calling property's name, so the Label setter raises the
        /// event with "Label". With no subscribers the null-conditional call does nothing. The
        /// method is virtual, so a subclass can override how changes are raised.
        /// </summary>
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

}
