/*
 * Holds an active flag, a list of user name tokens that stays null until assigned, and a password
 * type.
 */
using System.Collections.Generic;

namespace Controller.DTOs
{
    public partial class ConfigMatchResultDTO
    {
        public bool Active { get; set; }
        public List<string> UserNameTokens { get; set; }
        public string PasswordType { get; set; }
    }
}
