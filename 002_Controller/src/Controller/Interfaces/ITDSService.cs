/*
 * Declares TDS helpers: rounding an amount by a factor, deductee category number and name
 * conversion both ways, and category and state lists.
 */
using System.Collections.Generic;
using Domain.Entities;
using Domain.Enums;

namespace Controller.Interfaces
{
    public interface ITDSService
    {
        double getTDSAmtRoundedOff(double tdsAmt, short roundFactor);
        string tdsDeducteeCatNo2Name(short catNum);
        int tdsDeducteeCatName2No(string catName);
        List<string> getTDSDeducteeCategoryList();
        List<string> getTDSStateList();
    }
}
