/*
 * Carries a date span for a property id, with copy and option strings and a remote-delete flag;
 * nothing checks that FROMDATE precedes TODATE.
 */
using System;

namespace Controller.DTOs
{
    public class DateRangeDTO
    {
        public int PROPID { get; set; }
        public DateTime FROMDATE { get; set; }
        public DateTime TODATE { get; set; }
        public string COPYOPTION { get; set; }
        public string OPTIONTYPE { get; set; }
        public bool DELETEREMOTEDATA { get; set; }
    }
}
