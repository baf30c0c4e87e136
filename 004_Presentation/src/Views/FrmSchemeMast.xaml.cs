using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// The first commit has no view for this screen: this is its plainest working form. It hosts
    /// FrmSchemeMastViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class FrmSchemeMast : Page
    {
        private readonly FrmSchemeMastViewModel vm;

        public FrmSchemeMast(int mode = 1, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmSchemeMastViewModel(mode, name);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();

            Loaded += (s, e) => TxtName.Focus();
        }
    }
}
