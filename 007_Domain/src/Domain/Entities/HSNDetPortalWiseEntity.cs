/*
 * Holds one HSN entry: the code, an optional EffectiveFromDate, regular and composition-scheme
 * rates, cess, and description text. Each property is a direct pass-through.
 */
using System;
using System.ComponentModel.DataAnnotations.Schema;

namespace Domain.Entities
{
    public class HSNDetPortalWiseEntity 
    {
        /// <summary>
        /// Hsn is a string, so leading zeros are kept.
        /// </summary>
        private string hsn;
        private Nullable<DateTime> effectiveFromDate;
        /// <summary>
        /// RegularRate, Cess and CompSchemeRate are Nullable&lt;short&gt;, so only whole numbers
        /// fit and null means no rate was stored. A fractional value must be cast, which truncates
        /// it.
        /// </summary>
        private Nullable<short> regularRate;
        private string description;
        private Nullable<short> cess;
        private string descriptionForHSN;
        private Nullable<short> compSchemeRate;
        private string descriptionForCompositionSchemeHSN;

        // Public properties over the fields above, for EF and the repositories.
        public string Hsn { get => hsn; set => hsn = value; }
        public Nullable<DateTime> EffectiveFromDate { get => effectiveFromDate; set => effectiveFromDate = value; }
        public Nullable<short> RegularRate { get => regularRate; set => regularRate = value; }
        public string Description { get => description; set => description = value; }
        public Nullable<short> Cess { get => cess; set => cess = value; }
        public string DescriptionForHSN { get => descriptionForHSN; set => descriptionForHSN = value; }
        public Nullable<short> CompSchemeRate { get => compSchemeRate; set => compSchemeRate = value; }
        public string DescriptionForCompositionSchemeHSN { get => descriptionForCompositionSchemeHSN; set => descriptionForCompositionSchemeHSN = value; }
    }
}
