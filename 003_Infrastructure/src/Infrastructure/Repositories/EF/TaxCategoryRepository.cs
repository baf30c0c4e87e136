using System.Collections.Concurrent;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using JetEntityFrameworkProvider;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class TaxCategoryRepository : ITaxCategoryRepository
{
    #region Private Fields

    /// <summary>
    /// Load and save have their own locks per instance, so two repository instances never contend.
    /// </summary>
    private object _loadSyncRoot = new object();
    private object _saveSyncRoot = new object();

    #endregion Private Fields
}
