/*
 * Holds one tree node's name, expanded and selected flags and child nodes, raising PropertyChanged
 * from each of those setters so bound views refresh.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class FormatNodeViewModel : INotifyPropertyChanged
    {
        private string _name;
        private bool _isExpanded;
        private bool _isSelected;
        private ObservableCollection<FormatNodeViewModel> _children;

        public string Name
        {
            get => _name;
            set
            {
                // The setters raise the event even when the new value equals the old one.
                _name = value;
                onPropertyChanged();
            }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                _isExpanded = value;
                onPropertyChanged();
            }
        }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// Replacing the whole collection raises PropertyChanged, while adding or removing items is
        /// reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<FormatNodeViewModel> Children
        {
            get => _children;
            set
            {
                _children = value;
                onPropertyChanged();
            }
        }

        /// <summary>
        /// These auto-properties raise no notification, so later changes do not reach bound views.
        /// </summary>
        public FormatNodeType NodeType { get; set; }
        public int Prid { get; set; }

        public FormatNodeViewModel()
        {
            // Starts every node with an empty, non-null child list.
            Children = new ObservableCollection<FormatNodeViewModel>();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, for example "IsExpanded" from its
        /// setter.
        /// </summary>
        protected void onPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
