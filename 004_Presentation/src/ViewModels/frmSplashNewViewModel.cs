/*
 * Supplies the splash screen's brand name to bindings and reports an error when that name is
 * blank.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class frmSplashNewViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        private string _brandName = "Busy";
        public string BrandName
        {
            get => _brandName;
            set
            {
                if (_brandName != value)
                {
                    _brandName = value;
                    OnPropertyChanged(nameof(BrandName));
                }
            }
        }

        /// <summary>
        /// Sets the backing field directly to the same default as its initializer, so no
        /// PropertyChanged is raised during construction.
        /// </summary>
        public frmSplashNewViewModel()
        {
            _brandName = "Busy";
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public string Error => null;

        public string this[string columnName]
        {
            get
            {
                string error = null;

                // Only BrandName is checked. A null, empty or whitespace value gets the message,
                // and any other column counts as valid.
                if (columnName == nameof(BrandName) && string.IsNullOrWhiteSpace(BrandName))
                {
                    error = "Brand name is required.";
                }
        
                return error;
            }
        }
    }
}
