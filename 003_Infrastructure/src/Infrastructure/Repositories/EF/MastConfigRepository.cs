using System.Data.SqlClient;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Domain.Entities;
using Infrastructure.DBContext;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

public class MastConfigRepository : IMastConfigRepository
{
    #region Private Fields

    private const short _allVchTypes = 2;
    private const short _spareValidationNumber = 79;
    /// <summary>
    /// The escape keeps the character the same whatever the source file's encoding.
    /// </summary>
    private const char _defSymbol = '\u00FF'; //The character code for 'ÿ'
    /// <summary>
    /// This lock belongs to the instance, so two repository instances do not serialise each other.
    /// </summary>
    private object _loadSyncRoot = new object();
    #endregion Private Fields

}
