using System;
using System.Collections.Generic;
using Controller.Interfaces;
using Controller.Authorization.UserDTOs;
using Domain.Entities;
using Domain.Enums;
using Domain.DTOs;

namespace Controller.Authorization.AuthServices
{
    /// <summary>
    /// Holds the user repository and a map from database column names to entity names, and
    /// describes user tables as a tree of nodes.
    /// </summary>
    public class UserService
    {
        private readonly IUserRepository _userRepository;
        private Dictionary<string, string> DbtoEntityColumns;

        /// <summary>
        /// One node per table or column; Columns holds child nodes, so a table node nests its
        /// columns.
        /// </summary>
        private class UserNode
        {
            private string TblName;
            private string EntityName;
            private bool ShowSrl;
            private List<UserNode> Columns;
            private int Srl;
            private EntityType Type;
        }
    }
}
