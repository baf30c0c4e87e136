using System;
using System.Collections.Generic;
using System.Windows.Input;
using Presentation.Commands;

namespace Presentation.ViewModels
{
    /// <summary>
    /// One group of the standard document's print switches, shown by a Configure button of FrmConfigStdDoc in its
    /// overlay (StdDocOptions page); each switch writes straight to the document's settings, OK closes.
    /// </summary>
    public class StdDocOptionsViewModel
    {
        public string Title { get; }
        public List<StdDocOption> Options { get; }
        public ICommand OkCommand { get; }
        public event EventHandler RequestClose;

        public StdDocOptionsViewModel(string title, params StdDocOption[] options)
        {
            Title = title;
            Options = new List<StdDocOption>(options);
            OkCommand = new RelayCommand(() => RequestClose?.Invoke(this, EventArgs.Empty));
        }
    }

    /// <summary>A switch of the settings, read and written through the given accessors.</summary>
    public class StdDocOption
    {
        private readonly Func<bool> _get;
        private readonly Action<bool> _set;

        public StdDocOption(string caption, Func<bool> get, Action<bool> set)
        {
            Caption = caption;
            _get = get;
            _set = set;
        }

        public string Caption { get; }
        public bool IsChecked { get => _get(); set => _set(value); }
    }
}
