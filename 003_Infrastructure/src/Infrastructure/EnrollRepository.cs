/*
 * Adds one Enrollment per call in a fresh context, returning true once it is saved and false if
 * any exception occurs, which is not rethrown.
 */
using System;
using Controller.Interface;
using Domain.Entity;

namespace Infrastructure;

public class EnrollRepository : IEnrollRepository
{
    #region Save, Update

    public bool Save(Enrollment enrollment)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                ctx.Enrollments.Add(enrollment);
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
