using Domain.Entities;
using System;
using Controller.Interfaces;
using Infrastructure.DBContext;


namespace Infrastructure.Repositories.EF;

public class VoucherNumberingRepository : IVoucherNumberingRepository
{

    #region Private Classes

    /// <summary>
    /// Nullable properties let callers leave out the date or rear part. RefNo is not nullable and
    /// defaults to 0.
    /// </summary>
    private class VoucherVchSeriesArgs
    {
        public DateTime? VchDate { get; set; }
        public int RefNo { get; set; }
        public short? RearPart { get; set; }
    }
    /// <summary>
    /// Both properties are nullable, so each can stay unset rather than default to 0.
    /// </summary>
    private class VoucherMaxVchNoArgs
    {
        public short? SeriesRefNo { get; set; }
        public short? BaseYrID { get; set; }
    }
    #endregion
}
