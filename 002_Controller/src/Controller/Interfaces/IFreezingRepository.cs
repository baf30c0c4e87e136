using System;
using System.Collections.Generic;
using Controller.DTOs;
using Domain.Entities;

namespace Controller.Interfaces;

/// <summary>
/// Contains the database operations used by the Freezing UI.
/// </summary>
public interface IFreezingRepository
{
	/// <summary>
	/// Loads the complete set of fields needed to initialise the Freezing UI.
	/// </summary>
	FreezeConfigDTO LoadFreezeConfig();

	/// <summary>
	/// Returns whether data is frozen for accounts.
	/// </summary>
	bool LoadDataFreezed4Account();

	/// <summary>
	/// Persists a single-date full freeze.
	/// </summary>
	/// <param name="freezeDate">The lock-through date.</param>
	/// <param name="resetExisting">If true, the existing freeze state is cleared before persisting the new state.</param>
	/// <param name="fyCode">FY code the writes are scoped to. 0 falls back to the current FY.</param>
	void UpdateFullFreeze(DateTime freezeDate, bool resetExisting, int fyCode = 0);

	/// <summary>
	/// Clears the account-freezing data.
	/// </summary>
	void DeleteData4AccountFreezing();

	/// <summary>
	/// Persists the partial-freeze settings onto the existing config row.
	/// </summary>
	/// <param name="config">The freeze configuration to save.</param>
	void UpdatePartialFreeze(FreezeConfigDTO config);

	/// <summary>
	/// Returns the series-wise freeze rows.
	/// </summary>
	List<SeriesWiseFrzeDTO> LoadVchSeriesForFreeze(int fyCode);

	/// <summary>
	/// Persists the full-freeze date and marks the entries on or before it as frozen.
	/// </summary>
	/// <param name="freezeDate">The freeze date to save.</param>
	/// <param name="fyCode">FY code the writes are scoped to. 0 falls back to the current FY.</param>
	void EnableFullFreezeWithCascade(DateTime freezeDate, int fyCode = 0);

	/// <summary>
	/// Returns the stored account and group freeze rows.
	/// </summary>
	IList<AccountFreezeEntryDTO> LoadAccountFreezeRows();

	/// <summary>
	/// Persists the account-balance freeze selection state.
	/// </summary>
	/// <param name="entries">The account freeze entries that should be persisted.</param>
	/// <param name="fyCode">The FY code the data should be queried from. 0 = current FY.</param>
	void SaveAccountBalanceFreeze(IList<AccountFreezeEntryDTO> entries, int fyCode = 0);

	/// <summary>
	/// Clears the change tracker so stale cached entities don't overwrite
	/// database changes on subsequent context.SaveChanges calls.
	/// </summary>
	void FlushDbContextCache();
}
