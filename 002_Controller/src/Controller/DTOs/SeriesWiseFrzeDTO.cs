/*
 * Holds a series number with its config ID, code and month number. EffectiveFrom_AD is
 * non-nullable, so when unset it reads DateTime.MinValue.
 */
using System;

namespace Controller.DTOs
{
    public partial class SeriesWiseFrzeDTO
    {
        public int CompSegMonthNo { get; set; }
        public long DelConfigID { get; set; }
        public string Code { get; set; }
        public DateTime EffectiveFrom_AD { get; set; }
        public int SeriesNo { get; set; }
    }
}
