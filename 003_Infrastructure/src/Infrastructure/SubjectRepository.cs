/*
 * Adds, edits and deletes Subject rows, with each call using its own short-lived context and
 * reporting success as a bool, and with exceptions caught and turned into false.
 */
using System;
using System.Linq;
using Controller.Interface;
using Domain.Entity;
using JetBrains.Annotations;

namespace Infrastructure;

public class SubjectRepository : ISubjectRepository
{
    #region Save, Get

    public bool Save(Subject subject)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                ctx.Subjects.Add(subject);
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

    #region Update, Remove

    public bool Update(int id, [NotNull][ItemNotNull] params Action<Subject>[] actions)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                var subject = ctx.Subjects.FirstOrDefault(x => x.Id == id);
                // A missing subject throws here, and the empty catch below absorbs it, so the
                // caller sees false just as for a save failure.
                if (subject == null) throw new Exception("Subject not found");
                foreach (var action in actions)
                {
                    // Unlike the Update methods for courses and users, no null check is made here,
                    // so a null action throws and the whole update returns false without saving.
                    action.Invoke(subject);
                }

                ctx.SaveChanges();
                return true;
            }
        }
        catch (Exception ex)
        {
        }

        return false;
    }

    public bool Remove(int id)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                var subject = ctx.Subjects.FirstOrDefault(x => x.Id == id);
                if (subject == null) return false;
                ctx.Subjects.Remove(subject);
                ctx.SaveChanges();
            }

            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    #endregion
}
