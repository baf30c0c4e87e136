/*
 * A bindable search-grid row holding a serial number, menu text and address, where each setter
 * raises PropertyChanged with its own name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class SearchResultItem : INotifyPropertyChanged
    {
        #region Fields
        private int _sNo;
        private string _menu;
        private string _address;
        #endregion

        #region Properties
        public int SNo
        {
            get => _sNo;
            set { _sNo = value; onPropertyChanged(); }
        }

        public string Menu
        {
            get => _menu;
            set { _menu = value; onPropertyChanged(); }
        }

        public string Address
        {
            get => _address;
            set { _address = value; onPropertyChanged(); }
        }
        #endregion

        #region PropertyChanged Notification
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the setters pass no argument;
        /// "" is only the fallback.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
        #endregion
    }
}
