using System.Collections.Generic;

namespace Controller.DTOs
{
    /// <summary>
    /// The list of holidays (FrmListOfHolidays): the two weekly offs as its options name them, and the
    /// holidays entered in its grid, the date as typed (DD-MM-YYYY).
    /// </summary>
    public class HolidaysDTO
    {
        public string FirstWeeklyOff { get; set; }
        public string SecondWeeklyOff { get; set; }
        public List<HolidayDTO> Holidays { get; set; } = new List<HolidayDTO>();
    }

    public class HolidayDTO
    {
        public string Date { get; set; }
        public string Description { get; set; }
    }
}
