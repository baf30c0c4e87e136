using System;
using System.Windows;
using System.Windows.Controls;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// GroupMastViewModel, which does the loading, validation and saving, and goes back when the view
    /// model asks to close.
    /// </summary>
    public partial class GroupMast : Page
    {
        private readonly GroupMastViewModel vm;

        public GroupMast(short masterType, int mode, string name = "")
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new GroupMastViewModel(masterType, mode, name);
            DataContext = vm;
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
            vm.FocusRequested += (s, e) => TxtName.Focus();
            vm.RequestFocusField = field => FieldFocus.To(this, field, TxtName);
            Loaded += (s, e) => TxtName.Focus();
        }
    }
}
