/*
 * Holds one voucher type's row in a partial-freeze settings grid: whether it is frozen, whether
 * the freeze covers all series or selected ones, the freeze date as DD-MM-YYYY text and a summary
 * of chosen series. It raises change notices for bound controls and reports per-field errors
 * through IDataErrorInfo, which the view queries column by column. Turning Freeze on fills a blank
 * date from the company's current financial year, in the same format the validator accepts. Name,
 * voucher type, the enabled and all-only flags and the series options are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using Controller.Constants;

namespace Presentation.ViewModels
{
    public class PartialFreezeRow : INotifyPropertyChanged, IDataErrorInfo
    {
        /// <summary>
        /// IsAllSeries and IsSelectedSeries compare SeriesSelection against these constants with
        /// ordinal equality, so only these exact strings turn either flag on.
        /// </summary>
        public const string ALL_SERIES = "All Series";
        public const string SELECTED_SERIES = "Selected Series";

        private bool _freeze;
        private string _seriesSelection;
        private string _freezeDate;
        private string _selectedSeriesSummary;

        public event PropertyChangedEventHandler PropertyChanged;

        public PartialFreezeRow(
            string name,
            ObservableCollection<string> seriesOptions,
            bool isRowEnabled = true,
            int vchType = 0,
            bool applyToAllOnly = false)
        {
            this.Name = name;
            this.SeriesOptions = seriesOptions;
            this.IsRowEnabled = isRowEnabled;
            this.VchType = vchType;
            this.ApplyToAllOnly = applyToAllOnly;
            this.FrzeCol = new List<Controller.DTOs.SeriesWiseFrzeDTO>();
            // New rows start on all series with a blank date and summary, and FrzeCol starts as an
            // empty list rather than null.
            this._seriesSelection = ALL_SERIES;
            this._freezeDate = string.Empty;
            this._selectedSeriesSummary = string.Empty;
        }

        public string Name { get; }
        public bool IsRowEnabled { get; }
        public int VchType { get; }
        public bool ApplyToAllOnly { get; }
        public List<Controller.DTOs.SeriesWiseFrzeDTO> FrzeCol { get; set; }
        public ObservableCollection<string> SeriesOptions { get; }

        public bool Freeze
        {
            get { return this._freeze; }
            set
            {
                this._freeze = value;
                // Only a blank date is replaced; turning Freeze off leaves the date as it is, and
                // turning it on again keeps that date. FreezeDate is announced before Freeze, so
                // bindings see the filled date.
                if (value && string.IsNullOrWhiteSpace(this._freezeDate))
                {
                    this._freezeDate = CompSettings.CurFY.ToString("dd-MM-yyyy");
                    this.onPropertyChanged("FreezeDate");
                }

                this.onPropertyChanged("Freeze");
            }
        }

        public string SeriesSelection
        {
            get { return this._seriesSelection; }
            set
            {
                // IsAllSeries and IsSelectedSeries are computed from this field, so they are
                // announced here too; any value other than the two constants makes both false.
                this._seriesSelection = value;
                this.onPropertyChanged("SeriesSelection");
                this.onPropertyChanged("IsAllSeries");
                this.onPropertyChanged("IsSelectedSeries");
            }
        }

        public bool IsAllSeries
        {
            get { return string.Equals(this._seriesSelection, ALL_SERIES); }
        }

        public bool IsSelectedSeries
        {
            get { return string.Equals(this._seriesSelection, SELECTED_SERIES); }
        }

        public string FreezeDate
        {
            get { return this._freezeDate; }
            set
            {
                this._freezeDate = value;
                this.onPropertyChanged("FreezeDate");
            }
        }

        public string SelectedSeriesSummary
        {
            get { return this._selectedSeriesSummary; }
            set
            {
                this._selectedSeriesSummary = value;
                this.onPropertyChanged("SelectedSeriesSummary");
            }
        }

        /// <summary>
        /// The row-level error is always null, so errors come only from the per-column indexer
        /// below.
        /// </summary>
        public string Error
        {
            get { return null; }
        }

        public string this[string columnName]
        {
            get
            {
                string errorText = null;
                switch (columnName)
                {
                    case "SeriesSelection":
                        // Applies only while the row is frozen; since the constructor starts on
                        // ALL_SERIES, this fires only after the selection is set to null or blank
                        // text.
                        if (this.Freeze && string.IsNullOrWhiteSpace(this.SeriesSelection))
                            errorText = "Series selection is required when this voucher type is frozen.";
                        break;

                    case "FreezeDate":
                        // The required check comes first, so a frozen row with a blank date
                        // reports only the missing date; a non-blank date is checked for format
                        // whether or not the row is frozen.
                        if (this.Freeze && string.IsNullOrWhiteSpace(this.FreezeDate))
                            errorText = "Date is required when this voucher type is frozen.";
                        else if (!string.IsNullOrWhiteSpace(this.FreezeDate) && !this.isValidDateFormat(this.FreezeDate))
                            errorText = "Date must be in DD-MM-YYYY format.";
                        break;
                }

                return errorText;
            }
        }

        private bool isValidDateFormat(string dateString)
        {
            if (string.IsNullOrWhiteSpace(dateString))
                return false;

            DateTime parsedDate;
            // Exact pattern with two-digit day and month and four-digit year, invariant culture
            // and no style flags: a single-digit day, slashes or surrounding spaces fail, and so
            // does a day that does not exist in that month, such as 31 in a 30-day month.
            return DateTime.TryParseExact(
                dateString,
                "dd-MM-yyyy",
                CultureInfo.InvariantCulture,
                DateTimeStyles.None,
                out parsedDate);
        }

        private void onPropertyChanged(string propertyName)
        {
            // Copying the delegate first means a handler removed between the null check and the
            // call cannot cause a null invocation.
            var handler = this.PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
