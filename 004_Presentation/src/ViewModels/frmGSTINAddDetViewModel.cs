/*
 * Builds the rows of a numbered list of a GSTIN's additional addresses and business natures.
 * Setting GSTIN reloads the list. The service returns one delimited string, which is split into
 * records, fields and subfields. Each record's first ten subfields become address parts that are
 * folded into two display lines, and the eleventh becomes the business nature. When nothing usable
 * is parsed or loading fails, the list falls back to seven blank numbered rows, the same shape the
 * constructor creates. OkCommand only raises CloseRequested, so closing is left to whoever
 * subscribes.
 */
using System;
using System.Collections.ObjectModel;
using Controller.Helpers;
using Controller.Services;
using Presentation.Commands;
using Presentation.ViewModels;

namespace Presentation.ViewModels
{
    public class frmGSTINAddDetViewModel : ViewModelBase
    {
        /// <summary>
        /// Backing value read by LoadAdditionalDetails. The GSTIN setter assigns it before starting
        /// the load, so the load always sees the new value.
        /// </summary>
        private string _gstin;
        public ObservableCollection<GSTINAddDetItem> GSTINAddDetList { get; set; }

        /// <summary>
        /// Raised by OkCommand. The view model cannot close anything itself, so OK has no visible
        /// effect unless a listener is attached.
        /// </summary>
        public event Action CloseRequested;

        public System.Windows.Input.ICommand OkCommand { get; set; }

        public string GSTIN
        {
            get { return _gstin; }
            set
            {
                _gstin = value;
                OnPropertyChanged("GSTIN");
                // Every assignment triggers a full reload that replaces all rows of
                // GSTINAddDetList, even when the value is unchanged.
                LoadAdditionalDetails();
            }
        }

        public frmGSTINAddDetViewModel()
        {
            GSTINAddDetList = new ObservableCollection<GSTINAddDetItem>();
            OkCommand = new RelayCommand(OnOkClicked);

            // Seven blank rows numbered 1 to 7 give the list a fixed placeholder shape before any
            // GSTIN is set. LoadAdditionalDetails rebuilds the same shape on failure.
            for (int i = 1; i <= 7; i++)
            {
                GSTINAddDetList.Add(new GSTINAddDetItem
                {
                    SN = i,
                    AdditionalAddress = string.Empty,
                    AdditionalBusinessNature = string.Empty
                });
            }
        }

        private void OnOkClicked(object obj)
        {
            CloseRequested?.Invoke();
        }

        private void LoadAdditionalDetails()
        {
            try
            {
                // A blank or null GSTIN returns before Clear, so the rows already in the list stay
                // as they are.
                if (string.IsNullOrWhiteSpace(_gstin)) return;

                GSTINValidationService gstinValidationService = new GSTINValidationService();
                OtherServices otherServices = new OtherServices();

                string addDetails = gstinValidationService.GetAdditionalAddressFromGSTStatusDet(_gstin);

                // Clearing happens only after the service call returns. If that call throws, the
                // outer catch clears and refills the list instead.
                GSTINAddDetList.Clear();

                if (!string.IsNullOrWhiteSpace(addDetails))
                {
                    char recordSeparator = Convert.ToChar(1);
                    char fieldSeparator = Convert.ToChar(255);
                    char subFieldSeparator = Convert.ToChar(254);

                    // RemoveEmptyEntries drops empty pieces from leading, trailing or doubled
                    // record separators, so they never reach the loop or use up a serial number.
                    var additionalAddList = addDetails.Split(new[] { recordSeparator }, StringSplitOptions.RemoveEmptyEntries);
                    int sn = 1;

                    foreach (var eachAdditionalAdd in additionalAddList)
                    {
                        if (!string.IsNullOrWhiteSpace(eachAdditionalAdd))
                        {
                            try
                            {
                                // Only the second field (index 1) is read. A record with fewer
                                // than two fields is skipped without advancing sn.
                                var avItemWithPosition = eachAdditionalAdd.Split(fieldSeparator);
                                if (avItemWithPosition.Length < 2) continue;

                                var addressItem = avItemWithPosition[1].Split(subFieldSeparator);
                                // At least eleven subfields are required: indexes 0 to 9 feed the
                                // address builder and index 10 is the business nature. Any extra
                                // subfields are ignored.
                                if (addressItem.Length < 11) continue;

                                var avItem = new Microsoft.VisualBasic.Collection();
                                avItem.Add(addressItem[0]);
                                avItem.Add(addressItem[1]);
                                avItem.Add(addressItem[2]);
                                avItem.Add(addressItem[3]);
                                avItem.Add(addressItem[4]);
                                avItem.Add(addressItem[5]);
                                avItem.Add(addressItem[6]);
                                avItem.Add(addressItem[7]);
                                avItem.Add(addressItem[8]);
                                avItem.Add(addressItem[9]);
                                string addBusinessNature = addressItem[10];

                                var se = GSTINValidationService.GetAddressFromGSTINValidateAPINew("", false, avItem, 0);

                                if (se.Count > 0)
                                {
                                    string add1 = "";
                                    string add2 = "";
                                    // Reads positions 1 to 4 of the returned collection and joins
                                    // them into two display lines. A position the collection does
                                    // not reach is passed as an empty string, and so is a null
                                    // item.
                                    otherServices.MakeAddressIn2Lines(
                                        se.Count < 1 ? "" : se[1]?.ToString() ?? "",
                                        se.Count < 2 ? "" : se[2]?.ToString() ?? "",
                                        se.Count < 3 ? "" : se[3]?.ToString() ?? "",
                                        se.Count < 4 ? "" : se[4]?.ToString() ?? "",
                                        ref add1, ref add2);

                                    GSTINAddDetList.Add(new GSTINAddDetItem
                                    {
                                        SN = sn,
                                        AdditionalAddress = add1.Trim(),
                                        AdditionalBusinessNature = addBusinessNature.Trim()
                                    });

                                    // A second address line becomes its own row with SN 0, which
                                    // SNDisplay shows without a number. For two records where only
                                    // the first spills over, the rows are SN 1, SN 0, SN 2.
                                    if (!string.IsNullOrWhiteSpace(add2))
                                    {
                                        GSTINAddDetList.Add(new GSTINAddDetItem
                                        {
                                            SN = 0,
                                            AdditionalAddress = add2.Trim(),
                                            AdditionalBusinessNature = string.Empty
                                        });
                                    }

                                    // sn advances only after a row is added, so skipped or failing
                                    // records leave no gaps in the numbering.
                                    sn++;
                                }
                            }
                            catch
                            {
                                // Skip invalid entries
                            }
                        }
                    }
                }

                // If no record produced a row, the seven placeholders come back, so a completed
                // load never leaves the list empty.
                if (GSTINAddDetList.Count == 0)
                {
                     for (int i = 1; i <= 7; i++)
                    {
                        GSTINAddDetList.Add(new GSTINAddDetItem
                        {
                            SN = i,
                            AdditionalAddress = string.Empty,
                            AdditionalBusinessNature = string.Empty
                        });
                    }
                }
            }
            catch (Exception)
            {
                // Any other failure, including one from the service call, discards partial rows
                // and restores the seven placeholders.
                GSTINAddDetList.Clear();
                for (int i = 1; i <= 7; i++)
                {
                    GSTINAddDetList.Add(new GSTINAddDetItem
                    {
                        SN = i,
                        AdditionalAddress = string.Empty,
                        AdditionalBusinessNature = string.Empty
                    });
                }
            }
        }
    }

    /// <summary>
    /// One row of the additional-details list. An SN of 0 marks a continuation line of the address
    /// above it.
    /// </summary>
    public class GSTINAddDetItem : ViewModelBase
    {
        private int _sn;
        private string _additionalAddress;
        private string _additionalBusinessNature;

        public int SN
        {
            get { return _sn; }
            set { _sn = value; OnPropertyChanged("SN"); }
        }

        public string SNDisplay
        {
            // SN 3 displays as "3."; zero or a negative SN displays as an empty string.
            get { return _sn > 0 ? $"{_sn}." : ""; }
        }

        public string AdditionalAddress
        {
            get { return _additionalAddress; }
            set { _additionalAddress = value; OnPropertyChanged("AdditionalAddress"); }
        }

        public string AdditionalBusinessNature
        {
            get { return _additionalBusinessNature; }
            set { _additionalBusinessNature = value; OnPropertyChanged("AdditionalBusinessNature"); }
        }
    }
}
