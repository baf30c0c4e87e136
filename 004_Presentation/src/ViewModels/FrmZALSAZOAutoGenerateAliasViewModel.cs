/*
 * Backs a screen that generates item alias names in bulk. The constructor builds the top bar and
 * the two fixed item-type choices, then loads item group names from the master service; a load
 * failure is logged and leaves the group list empty. Proceed parses the bound fields, checks the
 * chosen group, asks for confirmation (twice when overwriting), then calls
 * ItemService.autoGenerateItemAliases with a progress callback that keeps the window responsive.
 * It shows either the returned error text or the updated and total counts, and Back returns to the
 * previous screen through NavigationService.
 */
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using CrossCutting.Constants;
using Presentation.Helpers;
using Presentation.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Input;
using Presentation.Commands;

using Application = System.Windows.Application;


using Controller.Services;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class FrmZALSAZOAutoGenerateAliasViewModel : ViewModelBase
    {
        #region observation
        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }
        public ObservableCollection<string> ItemTypeList { get; set; }
        public ObservableCollection<string> ItemGroupList { get; set; }

        /// <summary>
        /// The default matches the first entry of ItemTypeList, so the group picker starts hidden.
        /// </summary>
        private string _itemType = "All Items";

        public string ItemType
        {
            get => _itemType;
            set
            {
                // IsItemGroupVisible is computed and has no setter of its own, so it is
                // re-announced only when SetProperty reports that ItemType actually changed.
                if (SetProperty(ref _itemType, value))
                {
                    OnPropertyChanged(nameof(IsItemGroupVisible));
                }
            }
        }

        /// <summary>
        /// Compares case-insensitively against the second ItemTypeList entry.
        /// </summary>
        public bool IsItemGroupVisible =>
            string.Equals(ItemType, "Group of Items", StringComparison.OrdinalIgnoreCase);

        private string _itemGroup;
        public string ItemGroup
        {
            get => _itemGroup;
            set => SetProperty(ref _itemGroup, value);
        }

        private string _prefix;
        public string Prefix
        {
            get => _prefix;
            set => SetProperty(ref _prefix, value);
        }

        private string _suffix;
        public string Suffix
        {
            get => _suffix;
            set => SetProperty(ref _suffix, value);
        }

        /// <summary>
        /// Kept as text for binding and parsed only in proceedExecute, so invalid input is never
        /// rejected here.
        /// </summary>
        private string _startingNumber = "1";
        public string StartingNumber
        {
            get => _startingNumber;
            set => SetProperty(ref _startingNumber, value);
        }

        /// <summary>
        /// A Y/N flag in which only "Y", in any case, turns on overwriting in proceedExecute.
        /// </summary>
        private string _overwriteExistingItemAlias = "N";
        public string OverwriteExistingItemAlias
        {
            get => _overwriteExistingItemAlias;
            set => SetProperty(ref _overwriteExistingItemAlias, value);
        }

        public ICommand ProceedCommand { get; }
        public ICommand BackCommand { get; }
        #endregion

        #region constructor
        public FrmZALSAZOAutoGenerateAliasViewModel()
        {
            // Created before TopMenu because the menu entry copies this reference when it is
            // built; assigning it later would give the top bar a null command.
            BackCommand = new RelayCommand(backExecute);
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>()
            {
                new TopBarMenuMasterViewModel()
                {
                    TitleText = "Generate Auto Item Alias Name",
                    ShowStarButton = false,
                    UsedForListing = false,
                    StarSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource = ImageLoader.LoadImage(@"Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand = BackCommand
                }
            };

            ItemTypeList = new ObservableCollection<string>
            {
                "All Items",
                "Group of Items"
            };

            ItemGroupList = new ObservableCollection<string>();
            try
            {
                // A null result is tolerated and leaves ItemGroupList empty.
                List<string> groups = ServiceRegistry.Resolve<IMasterServiceRepository>()
                    .getMasterList(MasterConstants.IGRP_MAST);
                if (groups != null)
                {
                    foreach (string itemGroup in groups)
                    {
                        ItemGroupList.Add(itemGroup);
                    }
                }
            }
            catch (Exception ex)
            {
                // The exception is swallowed, so the screen still opens with no groups to choose
                // from.
                CommonFnc.logErrorToFile(currentMethodPath: "FrmZALSAZOAutoGenerateAliasViewModel.ctor", Msgpath: "Failed to load item groups: " + ex.Message,
                     ex: ex, transType: "", createdBy: "", num1: 0);
            }

            ProceedCommand = new RelayCommand(proceedExecute);
        }

        private void backExecute(object obj)
        {
            NavigationService.Instance.GoBack();
        }

        private void proceedExecute(object obj)
        {
            // Whitespace is trimmed before parsing: " 5 " gives 5, while null, "", "abc" and "0"
            // all fall back to 1. A negative value such as "-3" passes through unchanged.
            if (!int.TryParse((StartingNumber ?? "").Trim(), out int startCounter) || startCounter == 0)
            {
                startCounter = 1;
            }

            bool isAllItems = string.Equals(ItemType, "All Items", StringComparison.OrdinalIgnoreCase);
            // Stays 0 when all items are chosen; 0 also means "not found" from
            // MasterName2CodeIfExist.
            long itemGroupCode = 0;

            if (!isAllItems)
            {
                if (string.IsNullOrWhiteSpace(ItemGroup))
                {
                    PopupService.Instance.ShowMessage(MessageBoxType.Warning, "Validation", "Item group does not exist.", "OK", "Close", null, null);
                    return;
                }
                // Converts the chosen name to its code in the item group master. A name with no
                // match returns 0 and gets the same warning as an empty selection.
                itemGroupCode = MasterHelper.MasterName2CodeIfExist(ItemGroup, MasterConstants.IGRP_MAST);
                if (itemGroupCode == 0)
                {
                    PopupService.Instance.ShowMessage(MessageBoxType.Warning, "Validation", "Item group does not exist.", "OK", "Close", null, null);
                    return;
                }
            }

            bool overwrite = string.Equals(OverwriteExistingItemAlias, "Y", StringComparison.OrdinalIgnoreCase);

            // The general confirmation comes before the overwrite warning, and declining either
            // one returns before the cursor is changed.
            bool confirmed = PopupService.Instance.AskYesNo("Do you want to auto generate alias name?", "Confirm");
            if (!confirmed)
            {
                return;
            }

            if (overwrite)
            {
                bool confirmOverwrite = PopupService.Instance.AskYesNo("Existing aliases will be overwritten. Do you want to continue?", "Confirm");
                if (!confirmOverwrite)
                {
                    return;
                }
            }

            // The wait cursor is cleared on success, in the catch block, and again in finally.
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                var itemService = new ItemService();
                var (updated, totalItems, errorMessage) = itemService.autoGenerateItemAliases(
                    isAllItems, itemGroupCode, Prefix, Suffix, startCounter, overwrite,
                    (current, total) =>
                    {
                        // The current and total values are ignored. When this runs on the UI
                        // thread, an empty Invoke at Background priority lets queued
                        // higher-priority work such as rendering and input run during the long
                        // call.
                        Application.Current?.Dispatcher?.Invoke(System.Windows.Threading.DispatcherPriority.Background, new Action(() => { }));
                    });

                Mouse.OverrideCursor = null;

                // Any non-empty errorMessage is shown as a warning under the "No items found"
                // title. Otherwise the counts are reported, for example "Alias generated for 8 of
                // 10 items."
                if (!string.IsNullOrEmpty(errorMessage))
                {
                    PopupService.Instance.ShowMessage(MessageBoxType.Warning,
                        "No items found for Update Alias!", errorMessage, "OK", "Close", null, null);
                }
                else
                {
                    PopupService.Instance.ShowMessage(MessageBoxType.Success, "Alias Updated",
                        string.Format("Alias generated for {0} of {1} items.", updated, totalItems), "OK", "", null, null);
                }
            }
            catch (Exception ex)
            {
                Mouse.OverrideCursor = null;
                // The error is both logged to file and shown to the user, and the cursor is
                // already reset at this point.
                CommonFnc.logErrorToFile(currentMethodPath: "FrmZALSAZOAutoGenerateAliasViewModel.proceedExecute",
                    Msgpath: "error : " + ex.Message, ex: ex, transType: "", createdBy: "", num1: 0);
                PopupService.Instance.ShowMessage(MessageBoxType.Attention,
                    "Error", "An error occurred while generating aliases: " + ex.Message, "OK", "Close", null, null);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }
        #endregion
    }
}
