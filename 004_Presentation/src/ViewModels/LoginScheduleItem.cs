/*
 * Holds one row of the login schedule grid: a serial number plus the weekday, from and till text
 * exactly as typed, with change notification for binding.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class LoginScheduleItem : INotifyPropertyChanged
    {
        #region "Fields"
        private int _serialNo;
        private string _weekday;
        private string _loginFrom;
        private string _loginTill;
        #endregion

        #region "Properties"

        public int SerialNo
        {
            get { return _serialNo; }
            set { setProperty(ref _serialNo, value); }
        }
        /// <summary>
        /// The schedule view model skips a row with a blank weekday during validation and reads it
        /// as all days during conversion.
        /// </summary>
        public string Weekday
        {
            get { return _weekday; }
            set { setProperty(ref _weekday, value); }
        }

        public string LoginFrom
        {
            get { return _loginFrom; }
            set { setProperty(ref _loginFrom, value); }
        }

        public string LoginTill
        {
            get { return _loginTill; }
            set { setProperty(ref _loginTill, value); }
        }

        #endregion
        #region "INotifyPropertyChanged Implementation"
        
        public event PropertyChangedEventHandler? PropertyChanged;
        protected virtual void onPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Raises PropertyChanged only when the value differs, so blanking an already blank row
        /// fires nothing. Returns whether the value changed.
        /// </summary>
        protected bool setProperty<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;
            field = value;
            onPropertyChanged(propertyName);
            return true;
        }

        #endregion
    }
}
