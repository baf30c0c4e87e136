/*
 * Code-behind for the import/export summary page, which binds either a view model handed over
 * through the static SharedViewModel slot or a fresh one.
 */
using System.Windows.Controls;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// Import/Export summary page.
    /// </summary>
    public partial class FrmShowExImpSummary : Page
    {
        private ShowExImpSummaryViewModel vm;

        public static ShowExImpSummaryViewModel SharedViewModel { get; set; }

        public FrmShowExImpSummary()
        {
            InitializeComponent();
            Services.ThemeManager.Attach(this);

            vm = SharedViewModel ?? new ShowExImpSummaryViewModel();
            // The slot is cleared so a later page instance builds its own model rather than
            // reusing this one.
            SharedViewModel = null;
            DataContext = vm;
        }
    }
}
