/*
 * Backs a holiday form made of two weekly-off pickers and a grid of 98 holiday rows. The
 * constructor builds the menu, the options, the rows and the Save command, sets both weekly offs
 * to the none marker, and then overlays whatever MasterService.loadHolidays returns. Grid edits
 * arrive through updateHolidayFromGrid, which writes into the existing rows. Save first checks
 * that the two weekly offs differ. It then sends only the filled rows to
 * MasterService.saveHolidays and reports the outcome in a message box.
 */
using Controller.DTOs;
using Controller.Services;
using Presentation.Commands;
using Presentation.Helpers;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;


namespace Presentation.ViewModels
{
    public class ListOfHolidaysViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        // Top menu
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        // Form fields
        private string _firstWeeklyOff;
        /// <summary>
        /// The setter raises PropertyChanged only when the new string differs by ordinal
        /// comparison, so setting the same value again causes no notification; SecondWeeklyOff
        /// works the same way.
        /// </summary>
        public string FirstWeeklyOff
        {
            get => _firstWeeklyOff;
            set
            {
                if (_firstWeeklyOff != value)
                {
                    _firstWeeklyOff = value;
                    onPropertyChanged();
                }
            }
        }

        private string _secondWeeklyOff;
        public string SecondWeeklyOff
        {
            get => _secondWeeklyOff;
            set
            {
                if (_secondWeeklyOff != value)
                {
                    _secondWeeklyOff = value;
                    onPropertyChanged();
                }
            }
        }

        // Weekly off options
        public ObservableCollection<string> WeeklyOffOptions { get; set; }

        // Holidays grid
        public ObservableCollection<HolidayViewModel> Holidays { get; set; }

        // Commands
        public ICommand SaveCommand { get; set; }

        // Constructor
        public ListOfHolidaysViewModel()
        {
            // Initialize top menu
            initializeTopMenu();

            // Initialize weekly off options
            initializeWeeklyOffOptions();

            // Initialize holidays grid
            initializeHolidays();

            // Initialize commands
            initializeCommands();

            // Set default values
            initializeDefaults();

            // This must run last: before initializeHolidays there are no rows to fill, and if it
            // ran before initializeDefaults the defaults would overwrite the saved weekly offs.
            loadSaved();
        }

        private void initializeTopMenu()
        {
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText = "List of Holidays",
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = new RelayCommand(backCommandExecute)
                }
            };
        }

        private void backCommandExecute(object obj)
        {
        }

        private void initializeWeeklyOffOptions()
        {
            // The first entry is the marker for no weekly off; initializeDefaults and validateForm
            // compare against this exact string, so all three must stay identical.
            WeeklyOffOptions = new ObservableCollection<string>
            {
                "<<--None-->>",
                "Sunday",
                "Monday",
                "Tuesday",
                "Wednesday",
                "Thursday",
                "Friday",
                "Saturday"
            };
        }

        private void initializeHolidays()
        {
            // The rows exist from the start so that loadSaved and updateHolidayFromGrid can index
            // into them without adding rows.
            Holidays = new ObservableCollection<HolidayViewModel>();

            // Add 98 empty rows
            for (int i = 0; i < 98; i++)
            {
                Holidays.Add(new HolidayViewModel());
            }
        }

        private void initializeCommands()
        {
            SaveCommand = new RelayCommand(save, canSave);
        }

        private void initializeDefaults()
        {
            FirstWeeklyOff = "<<--None-->>";
            SecondWeeklyOff = "<<--None-->>";
        }

        /// <summary>
        /// The saved weekly offs and holidays (kept by MasterService.saveHolidays), the holidays from the first
        /// row on; the defaults stay where none is saved.
        /// </summary>
        private void loadSaved()
        {
            HolidaysDTO saved = new MasterService().loadHolidays();
            // A null or empty saved value leaves the "<<--None-->>" default in place.
            if (!string.IsNullOrEmpty(saved.FirstWeeklyOff)) FirstWeeklyOff = saved.FirstWeeklyOff;
            if (!string.IsNullOrEmpty(saved.SecondWeeklyOff)) SecondWeeklyOff = saved.SecondWeeklyOff;
            // Both counts bound the loop; for example, 3 saved holidays fill rows 0 to 2 and leave
            // the rest empty, while 120 saved would fill only the first 98.
            for (int i = 0; i < saved.Holidays.Count && i < Holidays.Count; i++)
            {
                Holidays[i].Date = saved.Holidays[i].Date;
                Holidays[i].Description = saved.Holidays[i].Description;
            }
        }

        // Grid cell value changed
        public HolidayViewModel updateHolidayFromGrid(int row, int col, string value)
        {
            // An out-of-range row returns null instead of throwing, so callers must check the
            // result.
            if (row < 0 || row >= Holidays.Count)
                return null;

            HolidayViewModel holiday = Holidays[row];

            // Column 0 or any other column leaves the row unchanged, but the row is still
            // returned.
            switch (col)
            {
                case 1: // Date
                    holiday.Date = value;
                    break;
                case 2: // Description
                    holiday.Description = value;
                    break;
            }

            return holiday;
        }

        // Save command
        private void save(object obj)
        {
            // validateForm shows its own warning, so a failed check simply ends the save.
            if (!validateForm())
                return;

            // A row counts as filled if either field has a non-whitespace character, and row
            // positions are not kept; for example, filled rows 0 and 5 are saved as a two-item
            // list and come back in rows 0 and 1 on the next load.
            try
            {
                // The weekly offs and the rows holding a date or a description are kept.
                new MasterService().saveHolidays(new HolidaysDTO
                {
                    FirstWeeklyOff = FirstWeeklyOff,
                    SecondWeeklyOff = SecondWeeklyOff,
                    Holidays = Holidays.Where(h => !string.IsNullOrWhiteSpace(h.Date) || !string.IsNullOrWhiteSpace(h.Description))
                        .Select(h => new HolidayDTO { Date = h.Date, Description = h.Description }).ToList()
                });
                MessageBox.Show("Holidays saved successfully!", "Success", MessageBoxButton.OK, MessageBoxImage.Information);
            }
            catch (Exception ex)
            {
                // Any exception thrown by the service is caught here, and the form keeps its
                // current values.
                MessageBox.Show($"Error saving holidays: {ex.Message}", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private bool canSave(object obj)
        {
            // The Save command is therefore always enabled, and the real check happens inside
            // save.
            return true;
        }

        // Validation
        private bool validateForm()
        {
            // Check if 1st and 2nd weekly off are the same
            if (FirstWeeklyOff != "<<--None-->>" && FirstWeeklyOff == SecondWeeklyOff)
            {
                // For example, Sunday with Sunday is blocked, but None with None passes because
                // the first condition excludes the marker.
                MessageBox.Show("1st & 2nd Weekly Off can not be same.", "Validation", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, for example "FirstWeeklyOff", so
        /// the setters pass no argument.
        /// </summary>
        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// A null value means no object-level error is reported.
        /// </summary>
        public string Error => null;

        /// <summary>
        /// Every column name, including the two weekly offs, reaches a null result, so bound fields
        /// never show a validation error from this indexer.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                string result = null;
                if (columnName == nameof(FirstWeeklyOff))
                {
                }
                else if (columnName == nameof(SecondWeeklyOff))
                {
                }

                return result;
            }
        }
    }

    // Holiday row view model
    public class HolidayViewModel : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private void onPropertyChanged([CallerMemberName] string name = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        private string _date;
        /// <summary>
        /// The date is kept as the raw grid text, and no parsing or format check is done here; it
        /// is saved and loaded as the same string.
        /// </summary>
        public string Date
        {
            get => _date;
            set
            {
                if (_date != value)
                {
                    _date = value;
                    onPropertyChanged();
                }
            }
        }

        private string _description;
        public string Description
        {
            get => _description;
            set
            {
                if (_description != value)
                {
                    _description = value;
                    onPropertyChanged();
                }
            }
        }
    }
}
