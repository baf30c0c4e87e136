/*
 * Persists, looks up, edits and deletes users through a fresh context per call. Save, Update and
 * Remove report failure as false, while Get turns any failure into a DataException instead, so
 * callers must handle both styles.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using Controller.Interface;
using Controller.Util;
using Domain.Entity;
using Domain.Enum;
using Infrastructure.Item;
using JetBrains.Annotations;

namespace Infrastructure;

using static Controller.Util.Predicate;
public class UserRepository : IUserRepository
{
    #region Save , Update 
    public bool Save(IUser user)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                var userType = user.GetType();
                // The exact runtime type is compared, so a subclass of Student or Mentor, or any
                // other IUser, is not added, yet SaveChanges still runs and true is returned.
                if (userType == typeof(Student))
                {
                    ctx.Users.Add((Student)user);
                }
                else if (userType == typeof(Mentor))
                {
                    ctx.Users.Add((Mentor)user);
                }

                ctx.SaveChanges();
                return true;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }
    #endregion


    #region GET
    
    /// <summary>
    /// Returns null when no user matches; any failure surfaces as DataException.
    /// </summary>
    public IUser Get([NotNull] [ItemNotNull] Predicate<IUser> predicate)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                // The predicate is evaluated in memory against each user.
                return ctx.Users.AsEnumerable().FirstOrDefault(x => predicate(x));
            }
        }
        catch (Exception)
        {
            // The original exception is not attached to the DataException, so its details do not
            // reach the caller.
            throw new DataException();
        }
    }
    #endregion

    #region Update
    
    public bool Update(int id, [NotNull] [ItemNotNull] params Action<IUser>[] actions)
    {
       try
       {
           using (var ctx = new CryptographyContext())
           {
                var item = ctx.Users.FirstOrDefault(x => x.Id == id);
                if (item == null) return false;
                // Null actions are skipped, and the rest run in order on the tracked entity before
                // one SaveChanges writes them together.
                foreach (var a in actions)
                {
                    a?.Invoke(item);
                }

                ctx.SaveChanges();
                return true;

           }
       }
       catch (Exception ex)
       {
           return false;
       }
    }

  
    #endregion

    #region delete 

    public bool Remove(int id)
    {
       try
       {
           using (var ctx = new CryptographyContext())
           {
                var item = ctx.Users.FirstOrDefault(x => x.Id == id);
                if (item == null) return false;
                ctx.Users.Remove(item);
                ctx.SaveChanges();
                return true;

           }
       }
       catch (Exception ex)
       {
           return false;
       }
    }

  


    #endregion
}
