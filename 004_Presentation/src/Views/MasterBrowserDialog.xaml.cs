using Presentation.ViewModels;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class MasterBrowserDialog : Window
    {
        private readonly MasterBrowserDialogViewModel _vm;

        /// <summary>Result tuple if the user OK'd the dialog; null if they cancelled or no selection was made.</summary>
        public (int Code, string Name)? SelectedMaster { get; private set; }

        /// <summary>
        /// Convenience entry point: opens a modal picker of the given master table
        /// and returns the chosen (code, name) or null if dismissed/empty.
        /// </summary>
        public static (int Code, string Name)? Pick(int masterType, string title, string prompt, Window owner = null)
        {
            // Returns null on Cancel or when the window is closed, because SelectedMaster is set
            // only by OK.
            var dlg = new MasterBrowserDialog(masterType, title, prompt);
            if (owner != null) dlg.Owner = owner;
            return dlg.ShowDialog() == true ? dlg.SelectedMaster : null;
        }

        public MasterBrowserDialog(int masterType, string title, string prompt)
        {
            InitializeComponent();
            _vm = new MasterBrowserDialogViewModel(masterType, title, prompt);
            DataContext = _vm;
            // Loaded in the constructor, so the list is filled before ShowDialog displays it.
            _vm.loadInitial();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            var sel = _vm.SelectedMaster;
            if (sel == null) return;     // Nothing selected — do not close
            SelectedMaster = (sel.Code, sel.Name);
            DialogResult = true;
            Close();
        }

        private void CancelButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        private void ResultsList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // A double-click acts as OK; with nothing selected the dialog stays open.
            OkButton_Click(sender, e);
        }
    }
}
