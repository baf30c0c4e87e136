/*
 * Carries the result of a parameter-options popup to whoever handles its close: a Saved flag plus
 * the chosen options, as plain settable properties with no logic. Any property the sender leaves
 * unset keeps the language default of false, 0 or null.
 */
using System;
using System.Collections.Generic;
using Controller.Constants;

namespace Presentation.ViewModels
{
    /// <summary>
    /// Event arguments for ParameterOptions popup close
    /// </summary>
    public class ParameterOptionsCloseEventArgs : EventArgs
    {
        /// <summary>
        /// Defaults to false, so arguments created without setting it read as not saved.
        /// </summary>
        public bool Saved { get; set; }
        public int NoOfParameters { get; set; }
        public bool IsParameterAdjDropdown { get; set; }
        public bool IsPickParameterDropdown { get; set; }

        public bool IsMRP { get; set; }
        public bool IsSalesPrice { get; set; }
        public bool IsGroupStockBySalesPrice { get; set; }
        public bool IsTranPrice { get; set; }
        public bool IsDiscount { get; set; }
        public bool IsMarkup { get; set; }

        public bool IsAllocateFullQty { get; set; }
        public bool IsGroupStockByAltQty { get; set; }
        public bool IsDisallowNegativeParam { get; set; }

        public int SelectedAdjWarningCode { get; set; }
        public int SelectedBCNSourceDeletionCode { get; set; }

        public bool IsBarcodeEnabled { get; set; }
        public bool IsUniqueBCN { get; set; }
        public bool IsDuplicateBCN { get; set; }
        public bool IsMultipleMRP { get; set; }

        public bool IsBCNImage { get; set; }
        public string ImagePath { get; set; }

        public int SelectedModeCode { get; set; }
        public string Prefix { get; set; }
        public int BcnLength { get; set; }

        public int SelectedBCNFormatCode { get; set; }

        public string SelectedStructure { get; set; }
        public string SelectedBasis { get; set; }

        /// <summary>
        /// Has no initializer and stays null unless the sender assigns a list, so readers should
        /// check for null before iterating.
        /// </summary>
        public System.Collections.Generic.List<StockParamDetail> StockParamCol { get; set; }
    }
}
