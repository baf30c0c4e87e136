namespace Controller.Interfaces;

using System.Collections.Generic;
using Controller.DTOs;

/// <summary>
/// Pending GST ITC entries (table GSTITCPendingVchDet) that are carried into the next financial
/// year. Rows travel as GeneralDTO: L1 voucher code, I1 voucher type, S1 party name, S2 voucher
/// number, Date1 voucher date, D1 ITC amount pending.
/// </summary>
public interface IITCPendingRepository
{
    /// <summary>The pending ITC entries of the open year (its own and those carried into it).</summary>
    List<GeneralDTO> getITCPendingVchDet();

    /// <summary>True when every party the rows name exists in the next year's data (false when there is none).</summary>
    bool mastersExistInNextFY(List<GeneralDTO> rows);

    /// <summary>Writes the rows of the financial year fyKey into the next year's data, replacing earlier carried rows of that year.</summary>
    void saveITCPendingVchs(string fyKey, List<GeneralDTO> rows);
}
