/*
 * Carries one user's profile and login data as plain settable properties with no logic;
 * isCrossUser is declared as System.Boolean, the same type as bool.
 */
using System;

namespace Domain.Entities
{
    public class UserProfileEntity
    {
        public int branchID { get; set; }
        public Boolean isCrossUser { get; set; }
        public string FullName { get; set; }
        public string ProfilePath { get; set; }

        public int userId { get; set; }
        public bool isSuperUser { get; set; }
        public string userName { get; set; }
        public string password { get; set; }
        public bool loginDetRequired { get; set; }
    }
}
