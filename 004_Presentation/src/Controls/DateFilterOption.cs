/*
 * A bindable filter entry that pairs a fixed key and title with changeable selection flags and an
 * optional date range. Each setter raises PropertyChanged, even if the value is unchanged, and
 * From or To also notify RangeText.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.Controls
{
    public class DateFilterOption : INotifyPropertyChanged
    {
        private bool _isSelected;
        private bool _isDefault;
        private bool _isHighlighted;
        private DateTime? _from;
        private DateTime? _to;

        public DateFilterKey Key { get; }
        public string Title { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set { _isSelected = value; OnPropertyChanged(nameof(IsSelected)); }
        }

        public bool IsHighlighted
        {
            get => _isHighlighted;
            set { _isHighlighted = value; OnPropertyChanged(nameof(IsHighlighted)); }
        }

        public bool IsDefault
        {
            get => _isDefault;
            set { _isDefault = value; OnPropertyChanged(nameof(IsDefault)); }
        }

        public DateTime? From
        {
            get => _from;
            set { _from = value; OnPropertyChanged(nameof(From)); OnPropertyChanged(nameof(RangeText)); }
        }

        public DateTime? To
        {
            get => _to;
            set { _to = value; OnPropertyChanged(nameof(To)); OnPropertyChanged(nameof(RangeText)); }
        }

        /// <summary>
        /// Empty unless both ends are set; otherwise each date is formatted as dd/MM/yyyy and the
        /// two are joined by " ~ ".
        /// </summary>
        public string RangeText
        {
            get
            {
                if (!From.HasValue || !To.HasValue) return string.Empty;
                return string.Format("{0:dd/MM/yyyy} ~ {1:dd/MM/yyyy}", From, To);
            }
        }

        public DateFilterOption(DateFilterKey key, string title)
        {
            Key = key;
            Title = title;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged with the given property name, if there are subscribers.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

}
