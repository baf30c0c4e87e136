/*
 * Page code-behind that creates its own view model as DataContext and sets up the file path box to
 * take string input of at most 260 characters.
 */
using Presentation.Controls;
using Presentation.ViewModels;
using System.Windows;

namespace Presentation.Views
{
    public partial class frmZALSAZOSetConfigFile
    {
        private frmZALSAZOSetConfigFileViewModel vm;
        public frmZALSAZOSetConfigFile()
        {
            InitializeComponent();

            DataContext = new frmZALSAZOSetConfigFileViewModel();
            // Keeps the same instance as DataContext, cast back for typed access.
            vm = (frmZALSAZOSetConfigFileViewModel)DataContext;
            initializeControls();
        }
        private void initializeControls()
        {
            TxtFilePath.BoxType = QuaraNexBox.TextBoxType.String;
            TxtFilePath.MaxChar = 260;
        }
    }
}
