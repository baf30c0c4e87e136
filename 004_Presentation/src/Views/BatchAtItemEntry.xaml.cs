using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Batch-wise opening stock popup over BatchAtItemEntryViewModel.
    /// The caller seeds the view model with SetData and takes the result on RequestClose.
    /// </summary>
    public partial class BatchAtItemEntry : Page
    {
        public BatchAtItemEntryViewModel ViewModel { get; }

        public BatchAtItemEntry()
        {
            InitializeComponent();
            ViewModel = new BatchAtItemEntryViewModel();
            DataContext = ViewModel;
            // OK reads the rows: a cell still being edited is committed first.
            ViewModel.BeforeOk += (s, e) =>
            {
                foreach (var grid in System.Linq.Enumerable.OfType<DataGrid>(((Panel)Content).Children))
                    grid.CommitEdit(DataGridEditingUnit.Row, true);
            };
        }
    }
}
