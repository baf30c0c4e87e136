using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Controller.Authorization.UserDTOs;
using Domain.Entities;
using Domain.Enums;
using Newtonsoft.Json.Linq;
using MasterType = Domain._utils.MasterType;

namespace Controller.Authorization.AuthServices
{
    /// <summary>
    /// A sub-user's whole configuration as the user screens edit it (profile, general rights, voucher, master,
    /// report and configuration rights, menu rights, login schedule, back-date rights, master controls), loaded
    /// from and saved to the user repository. The rights rows carry the DTOs' member names, so the same-named
    /// members are copied across.
    /// </summary>
    public partial class UserService
    {
        private static void copySameNamed(object source, object target)
        {
            if (source == null || target == null) return;
            foreach (PropertyInfo to in target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!to.CanWrite || to.GetIndexParameters().Length > 0) continue;
                PropertyInfo from = source.GetType().GetProperty(to.Name, BindingFlags.Public | BindingFlags.Instance);
                if (from == null || !from.CanRead || from.GetIndexParameters().Length > 0) continue;
                if (!to.PropertyType.IsAssignableFrom(from.PropertyType)) continue;
                to.SetValue(target, from.GetValue(source));
            }
        }

        private static T copied<T>(object source) where T : new()
        {
            var t = new T();
            copySameNamed(source, t);
            return t;
        }

        /// <summary>
        /// The stored configuration of a user; the stored (hashed) password comes back in password. A user not
        /// stored gives an empty configuration whose profile has user id 0.
        /// </summary>
        public UserConfigurationDTO loadSubUserConfiguration(string userName, ref string password)
        {
            var cfg = new UserConfigurationDTO
            {
                userProfile = new UserProfileDTO { userName = userName },
                generalPermissions = new UserGeneralPermissionsDTO(),
                menuPermissions = new List<UserMenuPermissionsDTO>(),
                voucherPermissions = new List<UserVchPermissionsDTO>(),
                masterPermissions = new List<UserMasterPermissionsDTO>(),
                reportPermissions = new List<UserReportPermissionsDTO>(),
                configPermissions = new List<UserConfigPermissionsDTO>(),
                backDatePermissions = new Dictionary<int, Dictionary<int, UserBackDateDTO>>(),
                masterControlPermisssions = new Dictionary<int, Dictionary<int, UserMasterControlsDTO>>(),
                loginSchedule = new List<UserLoginScheduleDTO>()
            };
            UserProfileEntity profile = _userRepository.getUserProfileByUserName(userName, out _);
            if (profile == null || profile.userId <= 0) return cfg;

            int id = profile.userId;
            password = profile.password;
            cfg.userProfile = copied<UserProfileDTO>(profile);
            copySameNamed(_userRepository.getUserGeneralPermissionsByUserId(id, out _), cfg.generalPermissions);

            foreach (var row in _userRepository.getUserMastVchPermissionsByUserId(id, out _) ?? new List<UserMastVchPermissionsEntity>())
            {
                if (row.recordType == EntityType.VOUCHER) cfg.voucherPermissions.Add(copied<UserVchPermissionsDTO>(row));
                else if (row.recordType == EntityType.MASTER) cfg.masterPermissions.Add(copied<UserMasterPermissionsDTO>(row));
            }
            foreach (var row in _userRepository.getUserReportsNConfigPermissionsByUserId(id, out _) ?? new List<UserReportsNConfigRightsEntity>())
            {
                if (row.recordType == EntityType.REPORT) cfg.reportPermissions.Add(copied<UserReportPermissionsDTO>(row));
                else if (row.recordType == EntityType.CONFIGURATION) cfg.configPermissions.Add(copied<UserConfigPermissionsDTO>(row));
            }
            int order = 1;
            foreach (var row in (_userRepository.getUserMenuPermissionsByUserId(id, out _) ?? new List<UserMenuPermissionsEntity>()).OrderBy(r => r.orderOfEntity))
                cfg.menuPermissions.Add(new UserMenuPermissionsDTO
                {
                    nodeCode = row.nodeCode,
                    nodeName = row.nodeName,
                    parentNodeCode = row.parentNodeCode,
                    isAllowed = row.isEnabled,
                    recordType = row.EntityType,
                    entityType = row.EntityId,
                    orderOfEntity = order++
                });
            foreach (var row in _userRepository.getUserLoginScheduleByUserId(id, out _) ?? new List<UserLoginScheduleEntity>())
                cfg.loginSchedule.Add(copied<UserLoginScheduleDTO>(row));
            foreach (var row in _userRepository.getUserBackDateRightsByUserId(id, out _) ?? new List<UserBackDateRightsEntity>())
            {
                if (!cfg.backDatePermissions.TryGetValue(row.vchtype, out var bySeries))
                    cfg.backDatePermissions[row.vchtype] = bySeries = new Dictionary<int, UserBackDateDTO>();
                bySeries[row.vchSeriesCode] = copied<UserBackDateDTO>(row);
            }
            foreach (var row in _userRepository.getUserMasterControlRightsByUserId(id, out _) ?? new List<UserMasterControlRightsEntity>())
            {
                if (!cfg.masterControlPermisssions.TryGetValue(row.vchtype, out var bySeries))
                    cfg.masterControlPermisssions[row.vchtype] = bySeries = new Dictionary<int, UserMasterControlsDTO>();
                if (!bySeries.TryGetValue(row.vchSeriesCode, out var ctl))
                    bySeries[row.vchSeriesCode] = ctl = new UserMasterControlsDTO { vchtype = row.vchtype, vchSeriesCode = row.vchSeriesCode };
                placeMasterControl(ctl, row);
            }
            return cfg;
        }

        // A voucher series' master controls are one row per slot, the slot in Number1 (masterControlRows); a row
        // kept without one goes by its master kind: the second row of an account, item or material centre kind is
        // the credit account, the generated items or the target material centre.
        private static void placeMasterControl(UserMasterControlsDTO ctl, UserMasterControlRightsEntity row)
        {
            var mc = new MasterControl
            {
                applyControlsOnMasters = row.applyControlsOnMaster,
                masterAllowed = row.masterAllowed,
                masterGroupAllowed = row.masterGroupAllowed,
                masterCode = row.masterCode,
                masterGrpCode = row.masterGrpCode,
                masterType = (int)row.mastertype
            };
            var slots = new Action<MasterControl>[] { m => ctl.account = m, m => ctl.accountCr = m, m => ctl.item = m, m => ctl.itemsGenerated = m,
                m => ctl.materialCenter = m, m => ctl.targetMaterialCenter = m, m => ctl.costcenter = m, m => ctl.saleType = m, m => ctl.billSundries = m };
            if (row.Number1 > 0 && row.Number1 <= slots.Length)
            {
                slots[row.Number1 - 1](mc);
                return;
            }
            switch (row.mastertype)
            {
                case MasterType.ACCOUNT:
                case MasterType.ACCOUNT_GROUP:
                    if (ctl.account == null) ctl.account = mc; else ctl.accountCr = mc;
                    break;
                case MasterType.STOCK_ITEM:
                case MasterType.PROD_GROUP:
                    if (ctl.item == null) ctl.item = mc; else ctl.itemsGenerated = mc;
                    break;
                case MasterType.MATL_CTR:
                case MasterType.MATL_CTR_GROUP:
                    if (ctl.materialCenter == null) ctl.materialCenter = mc; else ctl.targetMaterialCenter = mc;
                    break;
                case MasterType.CST_CTR:
                case MasterType.CST_CTR_GROUP:
                    ctl.costcenter = mc;
                    break;
                case MasterType.BILL_SUNDRY:
                    ctl.billSundries = mc;
                    break;
                default:
                    ctl.saleType = mc;
                    break;
            }
        }

        /// <summary>
        /// Default rights of a new sub-user: the default menu rights, and for every master, voucher, report and
        /// configuration kind the menu allows, full rights on it.
        /// </summary>
        public void buildDefaultRights(UserConfigurationDTO cfg)
        {
            if (cfg == null) return;
            cfg.menuPermissions = convertJsonToUserMenuPermissionList(loadDefaultUserMenuRights());
            cfg.voucherPermissions = cfg.voucherPermissions ?? new List<UserVchPermissionsDTO>();
            cfg.masterPermissions = cfg.masterPermissions ?? new List<UserMasterPermissionsDTO>();
            cfg.reportPermissions = cfg.reportPermissions ?? new List<UserReportPermissionsDTO>();
            cfg.configPermissions = cfg.configPermissions ?? new List<UserConfigPermissionsDTO>();
            foreach (var node in cfg.menuPermissions.Where(n => n.isAllowed && n.entityType > 0))
            {
                switch (node.recordType)
                {
                    case EntityType.VOUCHER:
                        if (!cfg.voucherPermissions.Any(p => p.entityType == node.entityType))
                            cfg.voucherPermissions.Add(new UserVchPermissionsDTO { recordType = EntityType.VOUCHER, entityType = node.entityType, orderOfEntity = node.orderOfEntity,
                                canCreate = true, canModify = true, canDelete = true, canView = true, canList = true, canCancel = true,
                                allowPriceChange = true, allowDiscChange = true, allowMarkupChange = true });
                        break;
                    case EntityType.MASTER:
                        if (!cfg.masterPermissions.Any(p => p.entityType == node.entityType))
                            cfg.masterPermissions.Add(new UserMasterPermissionsDTO { recordType = EntityType.MASTER, entityType = node.entityType, orderOfEntity = node.orderOfEntity,
                                canCreate = true, canModify = true, canDelete = true, canView = true, canList = true });
                        break;
                    case EntityType.REPORT:
                        if (!cfg.reportPermissions.Any(p => p.entityType == node.entityType))
                            cfg.reportPermissions.Add(new UserReportPermissionsDTO { recordType = EntityType.REPORT, entityType = node.entityType, orderOfEntity = node.orderOfEntity, canView = true, canPrint = true });
                        break;
                    case EntityType.CONFIGURATION:
                        if (!cfg.configPermissions.Any(p => p.entityType == node.entityType))
                            cfg.configPermissions.Add(new UserConfigPermissionsDTO { recordType = EntityType.CONFIGURATION, entityType = node.entityType, orderOfEntity = node.orderOfEntity, canView = true });
                        break;
                }
            }
        }

        /// <summary>Menu rights rows back to the menu-rights tree convertJsonToUserMenuPermissionList reads.</summary>
        public string convertUserMenuPermissionListToJson(List<UserMenuPermissionsDTO> permissions)
        {
            var rows = permissions ?? new List<UserMenuPermissionsDTO>();
            var codes = new HashSet<string>(rows.Where(r => r.nodeCode != null).Select(r => r.nodeCode));
            JArray children(string parent, int parentRecordType, int parentEntityType)
            {
                var arr = new JArray();
                foreach (var r in rows.Where(r => parent == null
                        ? (r.parentNodeCode == null || !codes.Contains(r.parentNodeCode))
                        : r.parentNodeCode == parent).OrderBy(r => r.orderOfEntity))
                {
                    var node = new JObject { ["title"] = r.nodeName, ["checked"] = r.isAllowed, ["nodeCode"] = r.nodeCode };
                    if ((int)r.recordType != parentRecordType) node["recordType"] = (int)r.recordType;
                    if (r.entityType != parentEntityType) node["entitytype"] = r.entityType;
                    var kids = r.nodeCode == null ? new JArray() : children(r.nodeCode, (int)r.recordType, r.entityType);
                    if (kids.Count > 0) node["children"] = kids;
                    arr.Add(node);
                }
                return arr;
            }
            return children(null, 0, 0).ToString(Newtonsoft.Json.Formatting.None);
        }

        private static IEnumerable<UserMasterControlRightsEntity> masterControlRows(int userId, Dictionary<int, Dictionary<int, UserMasterControlsDTO>> controls)
        {
            if (controls == null) yield break;
            foreach (var byType in controls)
                foreach (var bySeries in byType.Value)
                {
                    var c = bySeries.Value;
                    if (c == null) continue;
                    var slots = new[] { c.account, c.accountCr, c.item, c.itemsGenerated, c.materialCenter, c.targetMaterialCenter, c.costcenter, c.saleType, c.billSundries };
                    for (int slot = 0; slot < slots.Length; slot++)
                        if (slots[slot] is MasterControl mc)
                            yield return new UserMasterControlRightsEntity
                            {
                                // Number1 keeps the row's slot (1-based, in the order above) for placeMasterControl.
                                Number1 = slot + 1,
                                UserId = userId, vchtype = byType.Key, vchSeriesCode = bySeries.Key,
                                applyControlsOnMaster = mc.applyControlsOnMasters, masterAllowed = mc.masterAllowed, masterGroupAllowed = mc.masterGroupAllowed,
                                masterCode = mc.masterCode, masterGrpCode = mc.masterGrpCode, mastertype = (MasterType)mc.masterType
                            };
                }
        }

        /// <summary>
        /// Replaces the master controls of a stored user (the master-control screen opened from the menu);
        /// false with the reason in errMsg when the user is not stored or the store refuses.
        /// </summary>
        public bool saveUserMasterControls(string userName, Dictionary<int, Dictionary<int, UserMasterControlsDTO>> masterControls, out string errMsg)
        {
            UserProfileEntity profile = _userRepository.getUserProfileByUserName(userName, out errMsg);
            if (profile == null) return false;
            return _userRepository.saveUserPermissions(null, profile.userId, null, null, null, null, null, null,
                masterControlRows(profile.userId, masterControls).ToList(), out errMsg);
        }

        /// <summary>
        /// Creates (mode 1) or modifies (mode 2) a sub-user with all its rights. A new user's password, or a
        /// modified user's when updatePassword is set, is stored hashed from busyPassword (else the profile's).
        /// False with the reason in responseMsg.
        /// </summary>
        public bool createSubUser(UserProfileDTO profile, UserGeneralPermissionsDTO general, List<UserVchPermissionsDTO> vchPermissions,
            List<UserMasterPermissionsDTO> masterPermissions, List<UserReportPermissionsDTO> reportPermissions, List<UserConfigPermissionsDTO> configPermissions,
            List<UserMenuPermissionsDTO> menuPermissions, List<UserLoginScheduleDTO> loginSchedule,
            Dictionary<int, Dictionary<int, UserBackDateDTO>> backDatePermissions, Dictionary<int, Dictionary<int, UserMasterControlsDTO>> masterControls,
            bool updatePassword, int mode, UserConfigurationDTO configuration, string busyPassword, bool commit, ref string responseMsg)
        {
            var saved = saveUserProfile(profile, false, mode, updatePassword, busyPassword, true, configuration, ref responseMsg);
            if (saved == null) return false;
            bool asNew = mode != 2;
            string err;
            int id = saved.userId;

            var generalRow = copied<UserGeneralRightsEntity>(general ?? new UserGeneralPermissionsDTO());
            generalRow.UserId = id;
            var mastVch = (vchPermissions ?? new List<UserVchPermissionsDTO>()).Select(p => { var e = copied<UserMastVchPermissionsEntity>(p); e.UserId = id; e.recordType = EntityType.VOUCHER; return e; })
                .Concat((masterPermissions ?? new List<UserMasterPermissionsDTO>()).Select(p => { var e = copied<UserMastVchPermissionsEntity>(p); e.UserId = id; e.recordType = EntityType.MASTER; return e; })).ToList();
            var repCfg = (reportPermissions ?? new List<UserReportPermissionsDTO>()).Select(p => { var e = copied<UserReportsNConfigRightsEntity>(p); e.UserId = id; e.recordType = EntityType.REPORT; return e; })
                .Concat((configPermissions ?? new List<UserConfigPermissionsDTO>()).Select(p => { var e = copied<UserReportsNConfigRightsEntity>(p); e.UserId = id; e.recordType = EntityType.CONFIGURATION; return e; })).ToList();
            var menus = UserEntityMapper.UserMenuPermissionMapper.toEntitites(menuPermissions);
            menus.ForEach(m => m.UserId = id);
            var schedule = (loginSchedule ?? new List<UserLoginScheduleDTO>()).Select(s => { var e = copied<UserLoginScheduleEntity>(s); e.UserId = id; return e; }).ToList();
            var backDates = (backDatePermissions ?? new Dictionary<int, Dictionary<int, UserBackDateDTO>>())
                .SelectMany(t => t.Value.Select(s => { var e = copied<UserBackDateRightsEntity>(s.Value); e.UserId = id; e.vchtype = t.Key; e.vchSeriesCode = s.Key; return e; })).ToList();

            if (!_userRepository.saveUserPermissions(saved, id, generalRow, mastVch, repCfg, menus, schedule, backDates,
                    masterControlRows(id, masterControls).ToList(), out err, false, configuration, commit))
            {
                responseMsg = err;
                return false;
            }
            responseMsg = asNew ? "User created successfully." : "User modified successfully.";
            return true;
        }
    }
}
