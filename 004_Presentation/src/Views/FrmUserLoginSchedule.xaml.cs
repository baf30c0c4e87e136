using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;
using Controller.Authorization.UserDTOs;
using Presentation.Services;
using Presentation.ViewModels;

namespace Presentation.Views
{
    /// <summary>
    /// This is the screen's plainest working form. It hosts
    /// FrmUserLoginScheduleViewModel (weekday-wise login hours of a user) and goes back when the view model
    /// asks to close.
    /// </summary>
    public partial class FrmUserLoginSchedule : Page
    {
        private readonly FrmUserLoginScheduleViewModel vm;

        /// <summary>From the menu: the page goes back when the view model closes.</summary>
        public FrmUserLoginSchedule() : this(null)
        {
            vm.RequestClose += (s, e) => Presentation.Services.NavigationService.Instance.GoBack();
        }

        /// <summary>As a popup of the user profile: the caller handles RequestClose.</summary>
        public FrmUserLoginSchedule(List<UserLoginScheduleDTO> existingData)
        {
            InitializeComponent();
            ThemeManager.Attach(this);
            vm = new FrmUserLoginScheduleViewModel(existingData);
            DataContext = vm;
            ColWeekday.ItemsSource = vm.WeekdayList;
            // The grid edits the rows in place; committing the open edit is all a sync needs.
            vm.SyncGridAction = () => GrdSchedule.CommitEdit(DataGridEditingUnit.Row, true);
            ChkSpecifyWeekdays.Click += (s, e) => vm.OnSpecifyWeekdaysChanged(this);
            PreviewKeyDown += (s, e) =>
            {
                if (e.Key == Key.F2 && vm.SaveCommand.CanExecute(null)) { vm.SaveCommand.Execute(null); e.Handled = true; }
                else if (e.Key == Key.Escape && vm.BackCommand.CanExecute(null)) { vm.BackCommand.Execute(null); e.Handled = true; }
            };
        }

        /// <summary>Re-reads the rows after the view model changed their fields in place.</summary>
        public void RefreshGrid(object _)
        {
            ColWeekday.ItemsSource = vm.WeekdayList;
            GrdSchedule.Items.Refresh();
        }
    }
}
