/*
 * Code-behind for a page that creates its own BCFormatViewModel and sets it as the binding data
 * context.
 */
using System.Windows.Controls;

using Presentation.ViewModels;

namespace Presentation.Views
{
    public partial class BCFormat : Page
    {
        BCFormatViewModel vm;

        public BCFormat()
        {
            InitializeComponent();
            this.vm = new BCFormatViewModel();
            this.DataContext = vm;
        }
    }
}
