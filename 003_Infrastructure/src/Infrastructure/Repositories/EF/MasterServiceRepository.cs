using System.Collections.Generic;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class MasterServiceRepository : IMasterServiceRepository
{
    #region Private Fields
    /// <summary>
    /// This lock is static, so it is shared by every instance. It guards the static caches below,
    /// because Dictionary is not safe for concurrent writes.
    /// </summary>
    private static readonly object _cacheSyncRoot = new object();
    private static readonly Dictionary<int, MasterOptDataRow> _masterOptDataRows = new();
    private static readonly Dictionary<string, int> _masterTypeToValidationNo = new();
    private static readonly Dictionary<short, List<string>> _validationSubDigits = new();
    private static readonly Dictionary<short, long> _validationProcessFlags = new();
    /// <summary>
    /// This second static lock is also process-wide and is separate from the cache lock.
    /// </summary>
    private static readonly object _syncRoot = new object();
    /// <summary>
    /// This value is static and shared by all instances. It stays null until first assigned.
    /// </summary>
    private static MaxElmtInGridDTO _maxElmtInGridDTO;

    #endregion Private Fields

    /// <summary>
    /// The row is private and sealed, so only this repository creates or reads these cache entries.
    /// </summary>
    private sealed class MasterOptDataRow
    {
        public long MASTER_ID;
        public bool IS_LOCAL;
        public string MASTER_NAME;
        public bool IS_INACTIVE;
        public int VALIDATION_NO;
    }

    // Validation Result Class
    private class RelatedMastersResult
    {
        public string Message { get; set; }
        public short FocusIndex { get; set; }
    }

    private class AmountSummaryRow
    {
        public string Label { get; set; }
        public double Value1 { get; set; }
        public double Value2 { get; set; }
        public double Value3 { get; set; }
        public double Value4 { get; set; }
        public long Count { get; set; }
    }
}
