/*
 * Declares the voucher listing repository's fields: separate load and save lock objects,
 * _QuantityFactor mapping an int to three strings, and a nullable cache of validation name and
 * prefix.
 */
using System.Collections.Generic;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Infrastructure.Repositories.EF.Helpers;

namespace Infrastructure.Repositories.EF;

public partial class VchListingRepository : IVchListingRepository
{
    #region Private Fields

    private readonly object _loadSyncRoot = new object();
    private readonly object _saveSyncRoot = new object();
    private Dictionary<int, (string, string, string)> _QuantityFactor = default!;
    private Dictionary<int, (string validationName, string prefix)>? _validationCache;

    #endregion Private Fields
}
