using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// CreateSaleTypeViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class CreateSaleType : Page
    {
        private readonly CreateSaleTypeViewModel vm;

        public CreateSaleType(short masterType, int mode, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new CreateSaleTypeViewModel(masterType, mode, name);
            DataContext = vm;
            vm.CloseRequested += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusNameRequested += (s, e) => TxtName.Focus();
            vm.RequestFocusField = field => FieldFocus.To(this, field, TxtName);
            Loaded += (s, e) => TxtName.Focus();
        }
    }
}
