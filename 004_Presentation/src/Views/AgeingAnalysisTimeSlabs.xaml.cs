/*
 * Runs the ageing time-slab entry page. The constructor creates a view model for the given ageing
 * type, binds it as DataContext, and connects its progress and close events to the BusyPG control
 * and to page navigation. F2 runs the view model's SaveCommand and Escape goes back through the
 * shared navigation service. InitializeControls then sets up the slab-count box and the five
 * From/To slab pairs.
 */
using Presentation.ViewModels;
using Presentation.Controls;
using Presentation.Services;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Presentation.Views
{
    public partial class AgeingAnalysisTimeSlabs : Page
    {
        private AgeingAnalysisTimeSlabsViewModel vm;

        public AgeingAnalysisTimeSlabs(int ageingType)
        {
            InitializeComponent();

            ThemeManager.Attach(this);

            vm = new AgeingAnalysisTimeSlabsViewModel(ageingType);
            DataContext = vm;

            // The duration from the view model is passed to BusyPG unchanged, always with false as
            // the second argument.
            vm.StartProgressRequested += (duration) =>
            {
                BusyPG.Start(duration, false);
            };

            vm.CompleteProgressRequested += () =>
            {
                BusyPG.Complete();
            };

            vm.RequestClose += ViewModel_RequestClose;

            this.PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2)
                {
                    // Handled is set only when the command can run, so an F2 that cannot save
                    // keeps routing to other handlers.
                    if (vm?.SaveCommand?.CanExecute(null) == true)
                    {
                        vm.SaveCommand.Execute(null);
                        e.Handled = true;
                    }
                }
                else if (e.Key == Key.Escape)
                {
                    // Navigate back
                    Presentation.Services.NavigationService.Instance.GoBack();
                    e.Handled = true;
                }
            };

            InitializeControls();
        }

        /// <summary>
        /// Uses the page's own NavigationService property, unlike Escape, which uses the
        /// Presentation.Services singleton. If no navigator hosts the page or there is no back
        /// entry, the request is ignored.
        /// </summary>
        private void ViewModel_RequestClose(object sender, EventArgs e)
        {
            if (NavigationService != null && NavigationService.CanGoBack)
            {
                NavigationService.GoBack();
            }
        }

        private void InitializeControls()
        {
            // All eleven boxes get the PosWhole box type: the slab-count box with MaxChar 1, and
            // each of the ten slab From and To boxes with MaxChar 5.
            TxtNoOfSlabs.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtNoOfSlabs.MaxChar = 1;


            TxtSlab1From.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab1From.MaxChar = 5;

            TxtSlab1To.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab1To.MaxChar = 5;

            TxtSlab2From.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab2From.MaxChar = 5;

            TxtSlab2To.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab2To.MaxChar = 5;

            TxtSlab3From.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab3From.MaxChar = 5;

            TxtSlab3To.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab3To.MaxChar = 5;

            TxtSlab4From.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab4From.MaxChar = 5;

            TxtSlab4To.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab4To.MaxChar = 5;

            TxtSlab5From.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab5From.MaxChar = 5;

            TxtSlab5To.BoxType = QuaraNex.BoxTypes.PosWhole;
            TxtSlab5To.MaxChar = 5;
        }
    }
}
