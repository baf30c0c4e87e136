/*
 * Stores the given rule list without copying it and exposes it read-only, so later changes by the
 * list's owner show through rules.
 */
using System.Collections.Generic;

namespace Domain.Users.UserPermissions
{
    public sealed class LoginSchedules
    {
        private readonly List<UserLoginScheduleRule> _rules;

        public LoginSchedules(List<UserLoginScheduleRule> rules)
        {
            _rules = rules;
        }

        public IReadOnlyList<UserLoginScheduleRule> rules => _rules;
    }
}
