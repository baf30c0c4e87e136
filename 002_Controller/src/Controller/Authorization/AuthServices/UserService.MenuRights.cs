using System;
using System.Collections.Generic;
using System.IO;
using Controller.Authorization.UserDTOs;
using Domain.Enums;
using Newtonsoft.Json.Linq;

namespace Controller.Authorization.AuthServices
{
    /// <summary>
    /// The default menu rights: the menu tree that the post-login side bar writes to ConfigJson\menu-rights.json
    /// (Presentation MenuService.GenerateMenuRightsJson: nodes with title, checked, nodeCode, optional recordType and
    /// entitytype, and children), and its conversion to one permission row per node.
    /// </summary>
    public partial class UserService
    {
        /// <summary>
        /// Reads menu-rights.json from the folder the side bar writes it to (under Controller\ConfigJson three folders
        /// above the program while a debugger is attached, else ConfigJson beside the program). "" when not written yet.
        /// </summary>
        public string loadDefaultUserMenuRights()
        {
            string folder = System.Diagnostics.Debugger.IsAttached
                ? Path.Combine(Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\..\..")), "Controller", "ConfigJson")
                : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigJson");
            string file = Path.Combine(folder, "menu-rights.json");
            return File.Exists(file) ? File.ReadAllText(file) : "";
        }

        /// <summary>
        /// Flattens the menu-rights tree, parents before children, into permission rows numbered from orderFrom. A
        /// node without its own recordType / entitytype (the Create, Modify, ... action nodes under a master or
        /// voucher group) takes its parent's, so every action of voucher type 5 is a (Voucher, 5) row.
        /// </summary>
        public List<UserMenuPermissionsDTO> convertJsonToUserMenuPermissionList(string json, int orderFrom = 1)
        {
            var list = new List<UserMenuPermissionsDTO>();
            if (string.IsNullOrWhiteSpace(json)) return list;
            int order = orderFrom;
            foreach (var node in JArray.Parse(json))
                addMenuNode((JObject)node, null, 0, 0, list, ref order);
            return list;
        }

        private static void addMenuNode(JObject node, string parentCode, int parentRecordType, int parentEntityType,
            List<UserMenuPermissionsDTO> list, ref int order)
        {
            int recordType = (int?)node["recordType"] ?? parentRecordType;
            int entityType = (int?)node["entitytype"] ?? parentEntityType;
            string code = (string)node["nodeCode"];
            list.Add(new UserMenuPermissionsDTO
            {
                nodeCode = code,
                parentNodeCode = parentCode,
                nodeName = (string)node["title"],
                recordType = (EntityType)recordType,
                entityType = entityType,
                isAllowed = (bool?)node["checked"] ?? false,
                orderOfEntity = order++
            });
            if (node["children"] is JArray children)
                foreach (var child in children)
                    addMenuNode((JObject)child, code, recordType, entityType, list, ref order);
        }
    }
}
