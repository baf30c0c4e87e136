using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    /// <summary>
    /// Commodity code rates as given by the portal, one set per effective-from date.
    /// </summary>
    public class HSNDetPortalWiseEntity 
    {
        private string hsn;
        private Nullable<DateTime> effectiveFromDate;
        /// <summary>
        /// Rates are whole numbers in a short, so fractional rates cannot be stored in these
        /// fields.
        /// </summary>
        private Nullable<short> regularRate;
        private string description;
        private Nullable<short> cess;
        private string descriptionForHSN;
        private Nullable<short> compSchemeRate;
        private string descriptionForCompositionSchemeHSN;
    }
}
