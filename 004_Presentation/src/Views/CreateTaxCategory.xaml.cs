using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// CreateTaxCategoryViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class CreateTaxCategory : Page
    {
        private readonly CreateTaxCategoryViewModel vm;

        public CreateTaxCategory(int mode = 1, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new CreateTaxCategoryViewModel(mode, name);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusNameRequested += (s, e) => TxtName.Focus();
            Loaded += (s, e) => TxtName.Focus();
        }
    }
}
