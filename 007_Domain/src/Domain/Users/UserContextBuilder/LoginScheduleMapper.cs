/*
 * Turns login schedule rows into a LoginSchedules list, one UserLoginScheduleRule per row in
 * enumeration order, with no filtering or merging. A null input gives an empty list.
 */
using System.Collections.Generic;
using Domain.Entities;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class LoginScheduleMapper
{
    internal static LoginSchedules map(IEnumerable<UserLoginScheduleEntity> entity)
    {
        if (entity == null)
        {
            return new LoginSchedules(new List<UserLoginScheduleRule>());
        }

        List<UserLoginScheduleRule> rules = [];
        foreach(var schedule in entity)
        {
            // Rows for several userId values, or with overlapping times, are all kept as given.
            rules.Add(new()
            {
                userId = schedule.userId,
                dayType = schedule.dayType,
                fromTime = schedule.fromTime,
                toTime = schedule.toTime,
            });
        }

        return new(rules);
    }
}
