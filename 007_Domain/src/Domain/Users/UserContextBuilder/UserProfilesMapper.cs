/*
 * Maps a profile row to a UserProfile. noUserExists is always the inverse of userProfileExists,
 * which defaults to true.
 */
using Domain.Entities;
using Domain.Users.UserPermissions;

namespace Domain.Users.UserContextBuilder;

internal static class UserProfilesMapper
{
    internal static UserProfile map(UserProfileEntity entity, bool userProfileExists = true)
    {
        // A null row, or one with userId 0, yields a profile carrying only noUserExists, with
        // every other property at its default.
        if(entity == null || entity.userId == 0)
        {
            return new()
            {
                noUserExists = !userProfileExists,
            };
        }

        return new()
        {
            userId = entity.userId,
            isSuperUser = entity.isSuperUser,
            userName = entity.userName,
            password = entity.password,
            loginDetRequired = entity.loginDetRequired,
            noUserExists = !userProfileExists,
        };
    }
}
