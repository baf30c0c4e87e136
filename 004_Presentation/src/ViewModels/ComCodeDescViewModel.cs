/*
 * Backs a grid editor of HSN/SAC code rows held in a fixed array of 999 GeneralDTO entries. Column
 * 1 writes S1, column 2 writes S3 and resolves L1, and column 3 writes S2. The view sends cell
 * edits through onGridTextChanged and calls onValidateCol before leaving a cell.
 * loadDataFromObject fills the rows from the repository, and LoadHsnSacCommand merges the
 * repository's distinct code/unit pairs into the rows the user already has. Saving runs validData,
 * which packs the filled rows with gridUDT2Col, then asks for confirmation and hands the list to
 * the repository. The _processing flag is set while loading or saving and makes the save, load and
 * quit paths return without acting.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Presentation.Helpers;
using Presentation.Services;
using System.Windows.Input;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class ComCodeDescViewModel : INotifyPropertyChanged, IDataErrorInfo
    {
        #region Properties

        /// <summary>
        /// One entry per grid row, indexed by row number from 0. The constructor and initGrdItem
        /// fill every slot with a new instance, and col2GridUDTItem later replaces the leading
        /// slots with list entries.
        /// </summary>
        internal GeneralDTO[] udtData;

        #region Private Member

        /// <summary>
        /// True while loadDataFromObject or saveRec is running. loadHsnSac, save, saveRec and
        /// quitRec return without acting while it is set, and each method that sets it clears it in
        /// a finally block, so an exception does not leave the view locked.
        /// </summary>
        private bool _processing;
        private IGSTRepository _gstRepository;
        /// <summary>
        /// Row capacity of the grid. Every loop over udtData runs to this bound, and data beyond it
        /// is dropped when the grid is filled.
        /// </summary>
        public const int MAX_ROW_INGRID_ITEM = 999;

        #endregion Private Member

        #endregion Properties

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Invoked with a control name when the view should move focus, as saveRec does with
        /// "grdHsnSac" after validation fails.
        /// </summary>
        public Action<string> RequestFocusField { get; set; }
        public event EventHandler CloseRequested;
        public event EventHandler DataLoaded;
        /// <summary>
        /// Raised by saveRec with an estimated duration before the repository save.
        /// CompleteProgressRequested is raised after the save or in the catch block, so a started
        /// indicator is ended on both paths.
        /// </summary>
        public event Action<TimeSpan> StartProgressRequested;
        public event Action CompleteProgressRequested;

        #endregion

        #region TopBarMenu

        public ObservableCollection<TopBarMenuMasterViewModel> TopMenu { get; set; }

        #endregion TopBarMenu

        #region ICommand        

        public ICommand LoadHsnSacCommand { get; set; }
        public ICommand SaveCommand { get; set; }

        #endregion ICommand

        #region Constructor

        public ComCodeDescViewModel()
        {
            #region ICommand        

            LoadHsnSacCommand = new Commands.RelayCommand(loadHsnSac);
            SaveCommand = new Commands.RelayCommand(save);

            #endregion ICommand

            _gstRepository = ServiceRegistry.Resolve<IGSTRepository>();
            udtData = new GeneralDTO[MAX_ROW_INGRID_ITEM];
            for (int i = 0; i < MAX_ROW_INGRID_ITEM; i++)
            {
                udtData[i] = new GeneralDTO();
            }
            #region Local variable declaration            

            _processing = false;

            #endregion Local variable declaration

            #region TopBarMenu

            // A single header entry whose back command routes to quitRec, so the back arrow is
            // ignored while _processing is set.
            TopMenu = new ObservableCollection<TopBarMenuMasterViewModel>
            {
                new TopBarMenuMasterViewModel
                {
                    TitleText         = "Update HSN/SAC Description",
                    UsedForListing    = false,
                    StarSource        = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/star-empty.png"),
                    BackCommandSource = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/arrow-left.png"),
                    SettingSource     = ImageLoader.LoadImage("Assets/Icons/Black_Color_Icons/settings.png"),
                    BackCommand       = new Commands.RelayCommand(backCmdExecute)
                }
            };

            #endregion TopBarMenu
        }

        #endregion Constructor

        #region Data Validation - Exception handling

        // Error Handling   : Windows -> UI
        public string Error => null;

        // Data Validation  : Windows -> UI
        public string this[string columnName] => null;

        #endregion Data Validation - Exception handling

        #region Load data

        /// <summary>
        /// Copies the stored rows into the grid slot by slot, turning null strings into empty ones
        /// and renumbering I1 from 1. Only the first 999 rows are taken, and slots after the last
        /// loaded row keep their previous contents. DataLoaded is raised only when the copy
        /// finishes; a failure shows a popup instead.
        /// </summary>
        public void loadDataFromObject()
        {
            _processing = true;
            try
            {
                List<GeneralDTO> cols = (_gstRepository.loadHSNCodeDesc());
                for (int i = 0; i < cols.Count && i < MAX_ROW_INGRID_ITEM; i++)
                {
                    GeneralDTO data = cols[i];
                    udtData[i].S1 = data.S1 ?? "";
                    udtData[i].S2 = data.S2 ?? "";
                    udtData[i].I1 = Convert.ToInt16(i + 1);
                    udtData[i].L1 = data.L1;
                    udtData[i].S3 = data.S3 ?? "";
                }

                DataLoaded?.Invoke(this, EventArgs.Empty);
            }
            catch(Exception exp)
            {
                PopupService.Instance.FieldInvalidMsg("Error loading data: " + exp.Message, "Invalid Data !!");

            }            
            finally
            {
                _processing = false;
            }
        }

        /// <summary>
        /// Writes a trimmed cell value into the row's field chosen by column number, treating null
        /// as empty. Column 2 also resolves L1 from the typed unit name through MasterHelper
        /// against the unit master. Any other column and any out-of-range row are ignored.
        /// </summary>
        public void onGridTextChanged(int row, int col, string contents)
        {
            if (row < 0 || row >= MAX_ROW_INGRID_ITEM)
                return;

            switch (col)
            {
                case 1: //HSN
                    udtData[row].S1 = (contents ?? "").Trim();
                    break;
                case 2: //Unit Name
                    udtData[row].S3 = (contents ?? "").Trim();
                    udtData[row].L1 = MasterHelper.MasterName2CodeIfExist(udtData[row].S3, MasterConstants.UNIT_MAST);
                    break;
                case 3: //Description
                    udtData[row].S2 = (contents ?? "").Trim();
                    break;
            }
        }

        /// <summary>
        /// Returns false to reject leaving a cell. A blank value in column 2 or 3 is rejected
        /// without a message. A non-blank value is rejected with a popup when another row with the
        /// same S1 already holds it; for example, S3 values "KG" and "kg" under S1 "1001" conflict
        /// because the match ignores case. Other columns and out-of-range rows always pass.
        /// </summary>
        public bool onValidateCol(int row, int col)
        {
            if (row < 0 || row >= MAX_ROW_INGRID_ITEM)
                return true;

            switch (col)
            {
                case 2: //Unit Name
                    if (string.IsNullOrWhiteSpace(udtData[row].S3))
                        return false;

                    bool unitExistData = checkDistinctDescUnitForSimilarHSNCode(row, udtData[row].S3, false);
                    if (!unitExistData)
                    {
                        PopupService.Instance.FieldInvalidMsg("Unit Name can not be same for HSNCode '" + udtData[row].S1 + "'.", "Invalid Data !!");
                    }
                    return unitExistData;
                case 3: //Description
                    if (string.IsNullOrWhiteSpace(udtData[row].S2))
                        return false;

                    bool descExistData = checkDistinctDescUnitForSimilarHSNCode(row, udtData[row].S2, true);
                    if (!descExistData)
                    {
                        PopupService.Instance.FieldInvalidMsg("Description can not be same for HSNCode '" + udtData[row].S1 + "'.", "Invalid Data !!");
                    }
                    return descExistData;
            }

            return true;
        }

        /// <summary>
        /// Scans every other row whose S1 is not blank and matches this row's S1, ignoring case. It
        /// compares str with that row's S2 when validateDesc is true, or with its S3 otherwise. It
        /// returns false at the first equal value and true when none is found.
        /// </summary>
        private bool checkDistinctDescUnitForSimilarHSNCode(int row, string str, bool validateDesc)
        {
            for (int i = 0; i < MAX_ROW_INGRID_ITEM; i++)
            {
                if (i != row && !string.IsNullOrWhiteSpace(udtData[i].S1))
                {
                    if (string.Compare(udtData[row].S1, udtData[i].S1, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        if (validateDesc)
                        {
                            if (string.Compare(str, udtData[i].S2, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return false;
                            }
                        }
                        else
                        {
                            if (string.Compare(str, udtData[i].S3, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                return false;
                            }
                        }
                    }
                }
            }

            return true;
        }

        #endregion Load data

        #region Button click procedure
        
        /// <summary>
        /// Rebuilds the grid from the user's filled rows plus the repository's distinct code/unit
        /// pairs. A pair is skipped when a row with the same S1 and L1 exists, inserted right after
        /// the last row with the same S1 but another L1, or appended when its S1 is new. For
        /// example, rows [A/1, B/1] and pair A/2 give [A/1, A/2, B/1].
        /// </summary>
        private void loadHsnSac(object parameter)
        {
            if (_processing)
                return;

            try
            {
                // Taken before initGrdItem clears the array. In load mode, blank gaps between
                // filled rows are dropped rather than rejected.
                List<GeneralDTO> cols = (gridUDT2Col(true));
                List<GeneralDTO> colHsnWSd = (_gstRepository.getDistinctHSNAndUnitCodes());
                // Clearing every slot first means slots past the merged list are blank after
                // col2GridUDTItem writes the list back.
                initGrdItem();
                if (colHsnWSd.Count > 0)
                {
                    if (cols.Count > 0)
                    {
                        int nPos;
                        for (int i = 0; i < colHsnWSd.Count; i++)
                        {
                            if (hsnExist(out nPos, colHsnWSd[i], cols))
                            {
                                // nPos is 0 only for an exact S1 and L1 match, so that pair is
                                // left out. Inserted pairs grow cols, so later pairs are matched
                                // against them too.
                                if (nPos > 0)
                                    cols.Insert(nPos, colHsnWSd[i]);
                            }
                            else
                            {
                                cols.Add(colHsnWSd[i]);
                            }
                        }
                    }
                    else
                        cols.AddRange(colHsnWSd);
                }

                col2GridUDTItem(cols);
                DataLoaded?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception exp)
            {
                PopupService.Instance.FieldInvalidMsg("Error loading data: " + exp.Message, "Invalid Data !!");

            }
        }

        /// <summary>
        /// Sets pos to one past the last row with the same S1 (ignoring case) and a different L1.
        /// It stops with pos 0 as soon as a row with the same S1 and the same L1 is found. It
        /// returns false, with pos 0, when no row shares S1.
        /// </summary>
        private bool hsnExist(out int pos, GeneralDTO data, List<GeneralDTO> col)
        {
            pos = 0;
            bool exist = false;
            for (int i = 0; i < col.Count; i++)
            {
                if (string.Compare(data.S1, col[i].S1, StringComparison.OrdinalIgnoreCase) == 0 && data.L1 != col[i].L1)
                {
                    exist = true;
                    pos = i + 1;
                }
                else if (string.Compare(data.S1, col[i].S1, StringComparison.OrdinalIgnoreCase) == 0 && data.L1 == col[i].L1)
                {
                    exist = true;
                    pos = 0;
                    break;
                }
            }
            return exist;
        }

        private void save(object parameter)
        {
            if (_processing)
                return;

            saveRec();
        }

        /// <summary>
        /// Saves only when validData passes and the user confirms. The progress events bracket the
        /// repository call, and CloseRequested follows the success message. When validation fails
        /// the view is asked to focus the grid; validData or gridUDT2Col has already shown the
        /// reason in a popup.
        /// </summary>
        public void saveRec()
        {
            if (_processing)
                return;

            _processing = true;
            try
            {
                List<GeneralDTO> dataToSave;
                if (validData(out dataToSave))
                {
                    bool result = PopupService.Instance.AskYesNo("Save Current Data ?", "Save ?");
                    if (result)
                    {
                        var estimated = TimeSpan.FromSeconds(3);

                        // start progress UI
                        StartProgressRequested?.Invoke(estimated);

                        // Actual long task
                        _gstRepository.saveHSNCodeDesc(dataToSave);

                        // complete progress (DB call done)
                        CompleteProgressRequested?.Invoke();

                        PopupService.Instance.ShowSuccess("Updated Successfully !", "HSN/SAC Code-Wise description updated successfully.");

                        CloseRequested?.Invoke(this, EventArgs.Empty);
                    }
                }
                else
                {
                    RequestFocusField?.Invoke("grdHsnSac");
                }
            }
            catch (Exception exp)
            {
                // Ends the progress indicator if the repository call threw after it started. The
                // return still passes through the finally block, which clears _processing.
                CompleteProgressRequested?.Invoke();
                PopupService.Instance.FieldInvalidMsg("Error saving data: " + exp.Message, "Invalid Data !!");
                return;
            }
            finally
            {
                _processing = false;
            }
        }

        /// <summary>
        /// Checks filled rows from the top and stops at the first problem, so at most one message
        /// is shown. S2 must not be blank, then S3 must not be blank, then no later filled row may
        /// repeat the same S1 and S3, ignoring case. Only when every row passes is the grid packed
        /// for saving, and packing can still fail on a blank row between filled ones.
        /// </summary>
        private bool validData(out List<GeneralDTO> dataToSave)
        {
            dataToSave = null;
            bool hasMandatoryValue = true;
            for (int i = 0; i < MAX_ROW_INGRID_ITEM; i++)
            {
                if (!blankEntry(udtData[i]))
                {
                    if (string.IsNullOrWhiteSpace(udtData[i].S2))
                    {
                        PopupService.Instance.FieldInvalidMsg("Description can not be blank for Entry ( Row No. - " + (i + 1).ToString() + " ).", "Invalid Data !!");
                        hasMandatoryValue = false;
                    }

                    // The non-short-circuit & evaluates both sides, but the message only shows
                    // when the S2 check above passed.
                    if (string.IsNullOrWhiteSpace(udtData[i].S3) & hasMandatoryValue)
                    {
                        PopupService.Instance.FieldInvalidMsg("Unit Name can not be blank for Entry ( Row No. - " + (i + 1).ToString() + " ).", "Invalid Data !!");
                        hasMandatoryValue = false;
                    }

                    if (hasMandatoryValue)
                    {
                        // Comparing only with later rows is enough, since each pair of rows is met
                        // once from its upper row. The message reports both 1-based row numbers.
                        for (int j = i + 1; j < MAX_ROW_INGRID_ITEM; j++)
                        {
                            if (!blankEntry(udtData[j]) && string.Compare(udtData[i].S1, udtData[j].S1, StringComparison.OrdinalIgnoreCase) == 0 && string.Compare(udtData[i].S3, udtData[j].S3, StringComparison.OrdinalIgnoreCase) == 0)
                            {
                                PopupService.Instance.FieldInvalidMsg("Unit Name can not be same for HSNCode '" + udtData[i].S1 + "' for Entry ( Row No. - " + (i + 1).ToString() + " & " + (j + 1).ToString() + " ).", "Invalid Data !!");
                                hasMandatoryValue = false;
                                break;
                            }
                        }
                    }
                }

                if (!hasMandatoryValue)
                    break;
            }

            if (hasMandatoryValue)
            {
                dataToSave = gridUDT2Col(false);
                if (dataToSave == null)
                    hasMandatoryValue = false;
            }

            return hasMandatoryValue;
        }

        /// <summary>
        /// Walks the rows from the bottom so trailing blank rows are skipped: nothing is collected
        /// until the last filled row is met, and from there each row is inserted at the front to
        /// keep top-to-bottom order. With loadHSN false, a blank row above a filled one shows a
        /// popup and returns null. With loadHSN true, that blank row is left out and collection
        /// resumes at the next filled row above. For example, filled rows 1 and 3 with row 2 blank
        /// give null when saving and [row 1, row 3] when loading.
        /// </summary>
        private List<GeneralDTO> gridUDT2Col(bool loadHSN)
        {
            List<GeneralDTO> cols = new List<GeneralDTO>();
            bool blankDtlFnd = false;

            for (int i = MAX_ROW_INGRID_ITEM - 1; i >= 0; i--)
            {
                GeneralDTO data = udtData[i];
                // I1 is set to the 1-based slot number on every row visited, including rows that
                // are not collected.
                data.I1 = Convert.ToInt16(i + 1);
                if (blankEntry(data))
                {
                    if (blankDtlFnd)
                    {
                        if (!loadHSN)
                        {
                            PopupService.Instance.FieldInvalidMsg("Row No. - " + (i + 1).ToString() + " is blank.", "Invalid Data !!");
                            return null;
                        }
                        else
                            blankDtlFnd = false;
                    }
                }
                else if (!blankDtlFnd)
                {
                    blankDtlFnd = true;
                }

                if (blankDtlFnd)
                    cols.Insert(0, data);
            }

            return cols;
        }

        /// <summary>
        /// Writes the list into the leading slots and renumbers I1 from 1. Slots past the list keep
        /// what they held, and entries past 999 are not written.
        /// </summary>
        private void col2GridUDTItem(List<GeneralDTO> col)
        {
            for (int i = 0; i < col.Count && i < MAX_ROW_INGRID_ITEM; i++)
            {
                udtData[i] = col[i];
                udtData[i].I1 = Convert.ToInt16(i + 1);
            }
        }

        /// <summary>
        /// A row counts as blank when S1, S2 and S3 are all null or whitespace; L1 and I1 are not
        /// considered.
        /// </summary>
        private bool blankEntry(GeneralDTO data)
        {
            return string.IsNullOrWhiteSpace(data.S1) && string.IsNullOrWhiteSpace(data.S2) && string.IsNullOrWhiteSpace(data.S3);
        }

        private void initGrdItem()
        {
            for (int i = 0; i < MAX_ROW_INGRID_ITEM; i++)
            {
                udtData[i] = new GeneralDTO();
            }
        }
                
        /// <summary>
        /// Requests closing only when no load or save is running.
        /// </summary>
        public void quitRec()
        {
            if (!_processing)
            {
                CloseRequested?.Invoke(this, EventArgs.Empty);
            }
        }

        private void backCmdExecute(object parameter)
        {
            quitRec();
        }

        #endregion Click procedure

        #region INotifyPropertyChanged interface members

        protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion INotifyPropertyChanged interface member
    }
}
