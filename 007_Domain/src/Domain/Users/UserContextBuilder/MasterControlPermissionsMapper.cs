/*
 * Builds MasterControlPermissions, a lookup keyed by vchtype and then vchSeriesCode whose values
 * gather the master controls of every row sharing that pair. Rows are walked by index, with
 * tranBasis tracking the current vchtype. Each row's control is placed by its Number1 slot through
 * placeBySlot, or, when that slot is not 1 to 9, by its mastertype in the switch. A null input
 * gives an empty lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Domain._utils;
using Domain.Entities;
using Domain.Enums;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class MasterControlPermissionsMapper
{
    internal static MasterControlPermissions map(IEnumerable<UserMasterControlRightsEntity> entities)
    {
        if (entities == null)
        {
            return new MasterControlPermissions(new Dictionary<int, IReadOnlyDictionary<int, UserMasterControlPermission>>());
        }

        Dictionary<int, Dictionary<int, UserMasterControlPermission>> masterControlPermissions = [];
        int tranBasis = 0;
        Dictionary<int, UserMasterControlPermission> subTypes = [];
        UserMasterControlPermission masterCtrlPerm = new();
        
        for(int i = 0; i < entities.Count(); i++)
        {
            if(tranBasis == 0)
            {
                tranBasis = entities.ElementAt(i).vchtype;
            }


            // The inner dictionary is looked up before anything else. A vchtype that shows up
            // again after other vchtypes therefore reuses and adds to its earlier dictionary
            // instead of starting an empty one.
            if(masterControlPermissions.ContainsKey(tranBasis))
            {
                subTypes = masterControlPermissions[tranBasis];
            }
            else
            {
                subTypes = [];
                masterControlPermissions.Add(tranBasis, subTypes);
            }

            // Rows with the same vchtype and vchSeriesCode update one shared
            // UserMasterControlPermission, each row filling a slot.
            if(subTypes.ContainsKey(entities.ElementAt(i).vchSeriesCode))
            {
                masterCtrlPerm = subTypes[entities.ElementAt(i).vchSeriesCode];
            }
            else
            {
                masterCtrlPerm = new();
            }

            if(tranBasis == entities.ElementAt(i).vchtype)
            {
                MasterTypeControlPermission mstCtrlPerm = new()
                {
                    applyControlsOnMasters = entities.ElementAt(i).applyControlsOnMaster,
                    masterAllowed = entities.ElementAt(i).masterAllowed,
                    masterGroupAllowed = entities.ElementAt(i).masterGroupAllowed,
                    masterCode = entities.ElementAt(i).masterCode,
                    masterGrpCode = entities.ElementAt(i).masterGrpCode,
                    masterType = entities.ElementAt(i).mastertype,
                };
                // The switch below is the body of this if, so it runs only when placeBySlot
                // returns false. Example: a row with Number1 4 always lands in itemGenerated,
                // whatever its mastertype.
                if (!placeBySlot(masterCtrlPerm, mstCtrlPerm, entities.ElementAt(i).Number1))
                switch (entities.ElementAt(i).mastertype) 
                {
                    case MasterType.STOCK_ITEM:
                    case MasterType.PROD_GROUP:
                        // For kinds with two slots, the first row fills the main slot and the next
                        // row fills the second. Example: with Number1 0, two ACCOUNT rows go to
                        // account and then accountCr, and a third would replace accountCr.
                        if (masterCtrlPerm.item != null) { masterCtrlPerm.itemGenerated = mstCtrlPerm; }
                        else { masterCtrlPerm.item = mstCtrlPerm; }
                        break;
                    case MasterType.ACCOUNT:
                    case MasterType.ACCOUNT_GROUP:
                        if (masterCtrlPerm.account != null) { masterCtrlPerm.accountCr = mstCtrlPerm; }
                        else { masterCtrlPerm.account = mstCtrlPerm; }
                        break;
                    case MasterType.CST_CTR:
                    case MasterType.CST_CTR_GROUP:
                        masterCtrlPerm.costcenter = mstCtrlPerm;
                        break;
                    case MasterType.MATL_CTR:
                    case MasterType.MATL_CTR_GROUP:
                        if (masterCtrlPerm.materialCenter != null) { masterCtrlPerm.targetMC = mstCtrlPerm; }
                        else { masterCtrlPerm.materialCenter = mstCtrlPerm; }
                        break;
                    case MasterType.BILL_SUNDRY:
                        masterCtrlPerm.billSundries = mstCtrlPerm;
                        break;
                    case MasterType.VCH_TYPE:
                    case MasterType.VCH_TYPE_GROUP:
                        masterCtrlPerm.saleType = mstCtrlPerm;
                        break;
                }

                // The entry is stored even when the mastertype matched no case. The series still
                // gets a UserMasterControlPermission, with that row's control left out.
                subTypes[entities.ElementAt(i).vchSeriesCode] = masterCtrlPerm;
            }
            else
            {
                masterControlPermissions[tranBasis] = subTypes;
                tranBasis = entities.ElementAt(i).vchtype;
                subTypes = [];

                // A row of a new vchtype moves tranBasis to that vchtype and steps i back, so the
                // same row is handled again on the next pass under the new key.
                i--;

            }

        }

        // Re-added under IReadOnlyDictionary values because the Dictionary-valued map does not
        // convert to that type. The inner dictionaries are passed as they are.
        Dictionary<int, IReadOnlyDictionary<int, UserMasterControlPermission>> permissions = [];

        foreach(var kv in masterControlPermissions)
        {
            permissions[kv.Key] = kv.Value;
        }

        return new(permissions);
    }

    /// <summary>
    /// Puts the control in the slot its row was kept in (Number1, 1-based in the order of
    /// UserService.masterControlRows); false for a row kept without one, which its master kind places.
    /// </summary>
    private static bool placeBySlot(UserMasterControlPermission perm, MasterTypeControlPermission ctl, int slot)
    {
        // Any other value, including zero, negative numbers and values above 9, falls to default.
        switch (slot)
        {
            case 1: perm.account = ctl; return true;
            case 2: perm.accountCr = ctl; return true;
            case 3: perm.item = ctl; return true;
            case 4: perm.itemGenerated = ctl; return true;
            case 5: perm.materialCenter = ctl; return true;
            case 6: perm.targetMC = ctl; return true;
            case 7: perm.costcenter = ctl; return true;
            case 8: perm.saleType = ctl; return true;
            case 9: perm.billSundries = ctl; return true;
            default: return false;
        }
    }
}
