/*
 * Gives view models a shared base for change notification and per-property validation errors.
 * SetProperty and OnPropertyChanged raise PropertyChanged so bindings refresh. AddError and
 * ClearErrors keep messages per property name and raise ErrorsChanged, after which a binding can
 * query GetErrors and HasErrors.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels
{
    public class ViewModelBase : INotifyPropertyChanged, INotifyDataErrorInfo
    {
        
        public event PropertyChangedEventHandler PropertyChanged;

       
        /// <summary>
        /// Returns false and raises nothing when the new value equals the stored one by Equals;
        /// otherwise it stores the value before notifying, so handlers read the new value.
        /// </summary>
        protected bool SetProperty<T>(ref T backingField, T value, [CallerMemberName] string propertyName = null)
        {
            if (Equals(backingField, value))
                return false;

            backingField = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        
        /// <summary>
        /// A key exists only while it holds at least one message, because AddError always adds to a
        /// new list and ClearErrors removes the whole key, so HasErrors can simply count keys.
        /// </summary>
        private readonly Dictionary<string, List<string>> _errors = new Dictionary<string, List<string>>();

        
        public bool HasErrors => _errors.Count > 0;

        
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public IEnumerable GetErrors(string propertyName)
        {
            // Null, empty or whitespace names and names with no recorded messages all yield null.
            if (string.IsNullOrWhiteSpace(propertyName))
                return null;

            return _errors.TryGetValue(propertyName, out var errors) ? errors : null;
        }

        protected void AddError(string propertyName, string error)
        {
            if (!_errors.ContainsKey(propertyName))
                _errors[propertyName] = new List<string>();

            // A message already present is ignored and raises no ErrorsChanged.
            if (!_errors[propertyName].Contains(error))
            {
                _errors[propertyName].Add(error);
                RaiseErrorsChanged(propertyName);
            }
        }

        protected void ClearErrors(string propertyName)
        {
            // Drops every message for the property at once; for a property with none, nothing
            // happens and no event is raised.
            if (_errors.ContainsKey(propertyName))
            {
                _errors.Remove(propertyName);
                RaiseErrorsChanged(propertyName);
            }
        }

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }
    }
}
