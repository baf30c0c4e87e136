/*
 * Declares the data operations behind advance adjustments under both GST and VAT: existence checks
 * on pending advances and reference numbers, lists of pending advance items as ItemGstDetDTO rows,
 * party and unit lookups, and saving or deleting an adjustment by voucher code. The checks and
 * lists come as separate GST and VAT methods, while save and delete take the tax system as an
 * argument.
 */
namespace Controller.Interfaces;

using System;
using System.Collections.Generic;
using Controller.DTOs;

/// <summary>
/// GST and VAT advance-adjustment interface, covering both tax systems.
/// </summary>
public interface IGSTAdvanceRepository
{
	// ─────────────────────────────────────────────────────────────────────
	// Existence checks
	// ─────────────────────────────────────────────────────────────────────

	bool checkIfPartyPendingGSTAdvanceAdjExists(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType);
	/// <summary>
	/// Each GST check has a VAT twin with the same parameter list, so callers pick the method by
	/// tax system.
	/// </summary>
	bool ifGSTAdvanceRefAdjusted(string refNo, long partyCode, int vchType);
	bool ifVATAdvanceRefAdjusted(string refNo, long partyCode, int vchType);
	bool checkIfRefNoExistForPartyInAdvance(string refNo, long partyCode, long exclVchCode, int vchType);
	bool checkIfRefNoExistForPartyInAdvanceVAT(string refNo, long partyCode, long exclVchCode, int vchType);

	// ─────────────────────────────────────────────────────────────────────
	// Pending adjustments list
	// ─────────────────────────────────────────────────────────────────────

	List<ItemGstDetDTO> getPendingGSTAdvanceCol(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType);
	/// <summary>
	/// Returns the same ItemGstDetDTO type as the GST list, so either list fits the items argument
	/// of saveGSTAdvanceAdjustment.
	/// </summary>
	List<ItemGstDetDTO> getPendingVATAdvanceCol(long partyCode, long exclVchCode, DateTime vchDate, int vchType, int taxType);

	// ─────────────────────────────────────────────────────────────────────
	// Lookups
	// ─────────────────────────────────────────────────────────────────────

	long getStateCodeFromPartyCode(long partyCode);
	long getCountryCodeFromPartyCode(long partyCode);
	int getPartyTypeOfDealerGST(long partyCode);
	int GetTypeOfDealerGSTforPartyCode(long partyCode);
	string GetPartyGSTINfromPartyCode(long partyCode);
	string getUQCForUnitCode(int unitCode);

	// ─────────────────────────────────────────────────────────────────────
	// Save / Delete — unified by system flag
	// ─────────────────────────────────────────────────────────────────────

	bool saveGSTAdvanceAdjustment(long vchCode, long partyCode, int taxSystem, List<ItemGstDetDTO> items);
	bool deleteGSTAdvanceAdjustment(long vchCode, int taxSystem);
}
