using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using Presentation.Commands;
using Presentation.Services;
using Controller.Reports;
using ReportClass = Controller.Reports.ReportClass;
using Controller.Helpers;
using Controller.Constants;
using Controller.Registry;
using Controller.DTOs;
using Controller.Interfaces;

namespace Presentation.ViewModels
{
    /// <summary>
    /// ViewModel for GST IMS Invoice Tagging Status window
    /// </summary>
    public class FrmIMSInvoiceTaggingViewModel : INotifyPropertyChanged
    {
        // ============================================
        // Private Fields
        // ============================================
        public Action<string> RequestFocusField;
        private IMSTaggingResultDTO m_OCol;
        private IMSTaggingDataDTO m_ICol;

        // Controller interface
        private IGSTRepository _gstRepository;

        private string _statusText;
        private string _messageText;
        private bool _canChangeStatus = true;

        // ============================================
        // Constructor
        // ============================================

        public FrmIMSInvoiceTaggingViewModel()
        {
            StatusList = new ObservableCollection<string>
            {
                ReportClass.CSR_IMS.GetIMStatusVal2Str("A"),
                ReportClass.CSR_IMS.GetIMStatusVal2Str("P"),
                ReportClass.CSR_IMS.GetIMStatusVal2Str("R"),
                ReportClass.CSR_IMS.GetIMStatusVal2Str("N")
            };

            _gstRepository = ServiceRegistry.Resolve<IGSTRepository>();
            m_OCol = new IMSTaggingResultDTO();
            m_ICol = new IMSTaggingDataDTO();

            // Initialize Commands
            SaveCommand = new RelayCommand(executeSave, null);
            QuitCommand = new RelayCommand(executeQuit, null);
        }

        private void executeSave(object parameter)
        {
            if (ValidateEntry())
            {
                SaveRec();
            }
        }

        private void executeQuit(object parameter)
        {
            QuitRec();
        }

        /// <summary>
        /// Sets the input data from the parent window/service
        /// </summary>
        public void SetData(IMSTaggingDataDTO inputData)
        {
            m_ICol = inputData ?? new IMSTaggingDataDTO();
            m_OCol = new IMSTaggingResultDTO();
            SetData4Action();
        }

        /// <summary>
        /// Gets the output data to be used by the parent window/service
        /// </summary>
        public IMSTaggingResultDTO GetData()
        {
            return m_OCol;
        }

        private void SetData4Action()
        {
            if (m_ICol == null) return;

            string statusStr = m_ICol.DefaultStatusStr;
            
            // Default: CanChangeStatus is True
            CanChangeStatus = true;

            if (statusStr == "No Action")
            {
                StatusText = "Accept";
            }
            else
            {
                StatusText = statusStr ?? "Accept";
            }

            if (!CompSettings.ITCTaggingReq)
            {
                MessageText = "Note:- You are not comparing Busy data with IMS, so the ITC status will not automatically update in Busy data.";
                return;
            }

            if (m_ICol.IsITCStatusUpdated)
            {
                MessageText = "Note:- If you update the status in IMS Data,the ITC tagging status will automatically update in Busy Data.";
            }
            else
            {
                MessageText = "Note:- You are not comparing Busy data with IMS,the ITC status will not automatically update in Busy Data.";
            }
        }

        public bool ValidateEntry()
        {
            if (m_ICol == null || m_ICol.VchDate == DateTime.MinValue) return true;

            DateTime vchDate = m_ICol.VchDate;
            int invMonth = vchDate.Month;
            int invYear = vchDate.Year;
            int itcMonth = m_ICol.ITCStatusMonth;
            int itcYear = CompSettings.CurFY.Year;

            if (itcMonth >= 10)
            {
                itcMonth = itcMonth - 9;
                itcYear++;
            }
            else
            {
                itcMonth = itcMonth + 3;
            }

            if (invYear > itcYear || (invYear == itcYear && invMonth > itcMonth))
            {
                string vchMonthStr = CommonFnc.GetFullMonthStr(invMonth);
                string vchITCMonthStr = CommonFnc.GetFullMonthStr(itcMonth);

                string message = $"Your Invoice date is in the month of {vchMonthStr}-{invYear}, but you are tagging its status for the {vchITCMonthStr}-{itcYear} return period, whereas you should tag it for {vchMonthStr}-{invYear} or later. Would you like to continue ?";

                bool result = PopupService.Instance.AskYesNo(message, "Invalid selection!!");
                return result;
            }

            return true;
        }

        /// <summary>
        /// Handles KeyDown events from the view (F2, Esc)
        /// </summary>
        public void HandleKeyDown(int keyCode)
        {
            if (keyCode == 113) // F2
            {
                if (ValidateEntry()) SaveRec();
            }
            else if (keyCode == 27) // Esc
            {
                QuitRec();
            }
        }

        public void SaveRec()
        {
            UpdateIMSDataStatus();
        }

        public void QuitRec()
        {
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        public void UpdateIMSDataStatus()
        {
            if (m_ICol == null) return;

            string sStatus = StatusText;

            // Check Pending Blocked Vchs
            if (m_ICol.IsPndBlkVchList != null && m_ICol.IsPndBlkVchList.Count > 0)
            {
                foreach (var itm in m_ICol.IsPndBlkVchList)
                {
                    if (itm == "Y" && sStatus == ReportClass.CSR_IMS.GetIMStatusVal2Str("P"))
                    {
                        PopupService.Instance.ShowInfo("Input Status !!",
                            "Please mark the credit note status other than 'Pending' as 'Pending' status is blocked in IMS for this Invoice.", null);
                        return;
                    }
                }
            }

            int ITCSts = GSTFunc.GetITCStatusFromIMSAction(sStatus);
            
            m_OCol = new IMSTaggingResultDTO
            {
                IMSStatusStr = sStatus,
                ITCStatusStr = GSTFunc.GetITCStatusInt2Str(ITCSts),
                RowResults = new List<IMSTaggingRowResultDTO>()
            };

            int sNewITCStatusMonth = 0;
            if (GSTFunc.GetIMSStatusStr2Val(sStatus) == "A")
            {
                sNewITCStatusMonth = m_ICol.ITCStatusMonth;
            }

            bool IsITCStatusUpdated = m_ICol.IsITCStatusUpdated;

            if (m_ICol.VoucherInfoList != null && m_ICol.VoucherInfoList.Count > 0)
            {
                for (int i = 0; i < m_ICol.VoucherInfoList.Count; i++)
                {
                    var vItm = m_ICol.VoucherInfoList[i];
                    var pItm = (m_ICol.PartyInfoList != null && i < m_ICol.PartyInfoList.Count) 
                             ? m_ICol.PartyInfoList[i] 
                             : new IMSPartyInfoDTO();

                    long lBusyVCode = vItm.VchCode;
                    string slVchNum_IMS = vItm.VchNum;
                    string slBusyVNum = vItm.BusyVchNum;
                    int VType = vItm.VchType;
                    string slPGSTIN = pItm.PartyGSTIN;
                    string slSec = pItm.Section;

                    string sPrevYrVchNum = null;
                    DateTime slPrevYrVchDate = DateTime.MinValue;

                    if (m_ICol.PrevYrVchList != null && i < m_ICol.PrevYrVchList.Count)
                    {
                        var pvnT = m_ICol.PrevYrVchList[i];
                        if (pvnT != null && !string.IsNullOrEmpty(pvnT.TVNum))
                        {
                            sPrevYrVchNum = pvnT.TVNum;
                            slPrevYrVchDate = pvnT.TVDate;
                        }
                    }

                    bool IsSalesVch = (VType == 2 || VType == 10);

                    // Fetch Input Type from Controller
                    int inputType = _gstRepository.getInputTypeFromVchCode(lBusyVCode);
                    int IsNewITCStatus = GSTFunc.GetITCStatusFromInputType(inputType);

                    bool checkInput = (IsNewITCStatus == 2 || IsNewITCStatus == 4 || IsNewITCStatus == 5);
                    bool checkStatus = (GSTFunc.GetIMSStatusStr2Val(sStatus) == "A");

                    int rowITCSts = (checkInput && checkStatus) ? IsNewITCStatus : ITCSts;

                    // Track result
                    m_OCol.RowResults.Add(new IMSTaggingRowResultDTO
                    {
                        VchCode = lBusyVCode,
                        IMSStatusStr = sStatus,
                        ITCStatusStr = GSTFunc.GetITCStatusInt2Str(rowITCSts)
                    });

                    string sIMSStatus = GSTFunc.GetIMSStatusStr2Val(sStatus);
                    int iSec = GSTFunc.GetSecStr2ValForIMS(slSec);

                    // Update Repository
                    _gstRepository.updateIMSStatusInTable(sIMSStatus, slVchNum_IMS, slPGSTIN, iSec);

                    if (IsITCStatusUpdated && lBusyVCode != 0)
                    {
                        _gstRepository.updateITCStatusMonthInTable(IsSalesVch, VType, slBusyVNum, rowITCSts, 
                            sNewITCStatusMonth, lBusyVCode, sPrevYrVchNum, slPrevYrVchDate != DateTime.MinValue ? slPrevYrVchDate : (DateTime?)null);
                    }
                }
            }

            // Close selection
            DataSaved = true;
            CloseRequested?.Invoke(this, EventArgs.Empty);
        }

        // ============================================
        // INotifyPropertyChanged
        // ============================================

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler CloseRequested;

        private void onPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #region Properties

        public string StatusText
        {
            get => _statusText;
            set
            {
                _statusText = value;
                onPropertyChanged(nameof(StatusText));
            }
        }

        public string MessageText
        {
            get => _messageText;
            set
            {
                _messageText = value;
                onPropertyChanged(nameof(MessageText));
            }
        }

        public bool CanChangeStatus
        {
            get => _canChangeStatus;
            set
            {
                _canChangeStatus = value;
                onPropertyChanged(nameof(CanChangeStatus));
            }
        }

        public ObservableCollection<string> StatusList { get; set; }

        public string Title => "IMS Tagging Status";

        #endregion

        public bool DataSaved { get; private set; }

        // ============================================
        // Commands
        // ============================================

        public ICommand SaveCommand { get; private set; }
        public ICommand QuitCommand { get; private set; }

    }
}
