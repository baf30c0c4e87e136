using System.Collections.Generic;
using System.Linq;
using Controller.DTOs;
using Domain.Entities;
using MC = Controller.Constants.MasterConstants;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// The closing stock of a stock account per financial month, on the account's Folio1 row (Number =
/// the account; Amount1 stays its opening balance): month m (1 = April .. 12 = March) in
/// Amount(CLOSING_STOCK_SLOT + m), negative = debit, and its freeze mark in Flag m.
/// </summary>
public partial class MasterServiceRepository
{
    private const int CLOSING_STOCK_SLOT = 138;
    private const int MONTHS = 12;

    private static System.Reflection.PropertyInfo folioProperty(string name) => typeof(Folio1Entity).GetProperty(name);

    private Folio1Entity folio(int mastCode, bool create)
    {
        var row = oDbcontext.Folio1Set.FirstOrDefault(f => f.Number == mastCode);
        if (row == null && create) row = oDbcontext.Folio1Set.Add(new Folio1Entity { Number = mastCode });
        return row;
    }

    /// <summary>The account's closing stock and freeze marks, indexed 1..12; zeros when none are saved.</summary>
    public FolioSumDTO getFolioSum(int mastCode)
    {
        var row = folio(mastCode, false);
        var dto = new FolioSumDTO { StockVals = new double[MONTHS + 1], FreezeStockVals = new int[MONTHS + 1] };
        for (int m = 1; row != null && m <= MONTHS; m++)
        {
            dto.StockVals[m] = (double?)folioProperty("Amount" + (CLOSING_STOCK_SLOT + m)).GetValue(row) ?? 0;
            dto.FreezeStockVals[m] = (bool?)folioProperty("Flag" + m).GetValue(row) == true ? 1 : 0;
        }
        return dto;
    }

    public void updateClosingStock(int mastCode, double[] closingStock) => saveClosingStockWithFreeze(mastCode, closingStock, null);

    /// <summary>
    /// Writes the months given (index 1..12) and, when freeze is given, their freeze marks.
    /// </summary>
    public void saveClosingStockWithFreeze(int mastCode, double[] closingStock, bool[] freeze)
    {
        var row = folio(mastCode, true);
        for (int m = 1; m <= MONTHS; m++)
        {
            if (closingStock != null && m < closingStock.Length) folioProperty("Amount" + (CLOSING_STOCK_SLOT + m)).SetValue(row, (double?)closingStock[m]);
            if (freeze != null && m < freeze.Length) folioProperty("Flag" + m).SetValue(row, (bool?)freeze[m]);
        }
        oDbcontext.SaveChanges();
    }

    /// <summary>The first stock account (by code) under the group; 0 when it has none.</summary>
    public int getStockAccountForGroup(int grpCode)
        => (int)getAllChildArr(grpCode, MC.ACC_MAST).OrderBy(c => c).FirstOrDefault();
}
