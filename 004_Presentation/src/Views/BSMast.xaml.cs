using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// BSMastViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class BSMast : Page
    {
        private readonly BSMastViewModel vm;

        public BSMast(int mode, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new BSMastViewModel(mode, name);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusNameRequested += (s, e) => TxtName.Focus();
            Loaded += (s, e) => TxtName.Focus();
        }
    }
}
