/*
 * Event argument types for the login flow, each carrying read-only values that are set only
 * through its constructor: a company login with user name, authentication flag, user profiles and
 * a sync flag; a login request with its user list; and a login success with a sync flag.
 */
using Controller.Authorization.UserDTOs;
using System;
using System.Collections.Generic;

namespace Presentation.ViewModels;

/// <summary>
/// Company login event args.
/// </summary>
public class CompanyLoginEventArgs : EventArgs
{
    public string UserName { get; }
    public bool AuthEnabled { get; }
    public bool OpeningCompSync { get; }
    public List<UserProfileDTO> UserIdList { get; }

    public CompanyLoginEventArgs(string userName, bool authEnabled, List<UserProfileDTO>? userIdList = null, bool openingCompSync = false)
    {
        UserName = userName;
        AuthEnabled = authEnabled;
        // Holds null when the caller omits the list, so readers should check before iterating.
        UserIdList = userIdList;
        OpeningCompSync = openingCompSync;
    }
}

/// <summary>
/// Login request event args.
/// </summary>
public class LoginRequestEventArgs : EventArgs
{
    public List<UserProfileDTO> UserList { get; }
    public bool OldCompSync { get; }

    public LoginRequestEventArgs(List<UserProfileDTO> userList, bool oldCompSync = false)
    {
        UserList = userList;
        OldCompSync = oldCompSync;
    }
}

/// <summary>
/// Login success event args.
/// </summary>
public class LoginSuccessEventArgs : EventArgs
{
    public bool OldCompSync { get; }

    /// <summary>
    /// The sync flag defaults to false.
    /// </summary>
    public LoginSuccessEventArgs(bool oldCompSync = false)
    {
        OldCompSync = oldCompSync;
    }
}
