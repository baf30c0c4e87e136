/*
 * Pairs an HSN key with an effective date and an int country code.
 */
using System;

namespace Controller.DTOs
{
    public partial class DateWiseHSN
    {
        public string HSNKEY { get; set; }
        public DateTime EFFDATE { get; set; }
        public int COUNTRYCODE { get; set; }
    }
}
