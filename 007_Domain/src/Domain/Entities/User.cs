/*
 * Immutable user record built from registration data; the role and optional home library are
 * stored as given, without checks here.
 */
using System;

namespace Domain.Entities
{
    public class User
    {
        public User(Guid userId, string name, string email, string password, string role, Guid? homeLibraryId = null)
        {
            UserId = userId;
            Name = name;
            Email = email;
            Password = password;
            Role = role;
            HomeLibraryId = homeLibraryId;
            // Each construction stamps the current UTC time and marks the user active; no
            // parameter can set either value.
            RegisteredDate = DateTime.UtcNow;
            IsActive = true;
        }
        public Guid UserId { get; } 
        public string Name { get; } 
        public string Email { get; }
        public string Password { get; }
        public string Role { get; }
        public Guid? HomeLibraryId { get; } // null for librarian/admin , assigned for students
        public DateTime RegisteredDate { get; } 
        public bool IsActive { get; } 
    }
}
