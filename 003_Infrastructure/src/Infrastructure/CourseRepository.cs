/*
 * Stores, changes and deletes Course rows. Each method opens its own CryptographyContext, works
 * inside it and disposes it before returning. No context or state is shared between calls, so
 * callers need no particular order of calls. Every operation reports its outcome as a bool: true
 * after SaveChanges succeeds, and false when the row is missing or any exception is thrown, which
 * is swallowed rather than passed on.
 */
using System;
using System.Linq;
using Controller.Interface;
using Domain.Entity;
using JetBrains.Annotations;

namespace Infrastructure;

public class CourseRepository : ICourseRepository
{
    #region Save, Update

    public bool Save(Course course)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                ctx.Courses.Add(course);
                ctx.SaveChanges();
                return true;
            }
        }
        catch (Exception e)
        {
            return false;
        }
    }

    public bool Update(Course course)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                // Only CourseName is copied onto the tracked entity, so any other changed property
                // on the passed course is not saved.
                var item = ctx.Courses.FirstOrDefault(x => x.Id == course.Id);
                if (item == null) return false;
                item.CourseName = course.CourseName;
             
                ctx.SaveChanges();
                return true;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public bool Update(int id, [NotNull] [ItemNotNull] params Action<Course>[] actions)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                var item = ctx.Courses.FirstOrDefault(x => x.Id == id);
                if (item == null) return false;
                // Actions run in array order on the tracked course, so a later action overrides an
                // earlier one on the same property; null entries are skipped.
                foreach (var action in actions)
                {
                    action?.Invoke(item);
                }

                ctx.SaveChanges();
                return true;
            }
        }
        catch (Exception e)
        {
            return false;
        }
    }
    #endregion

    #region Remove...

    public bool Remove(int id)
    {
        try
        {
            using (var ctx = new CryptographyContext())
            {
                var item = ctx.Courses.FirstOrDefault(x => x.Id == id);
                if (item == null) return false;
                ctx.Courses.Remove(item);
                ctx.SaveChanges();
                return true;
            }
        }
        catch (Exception ex)
        {
            return false;
        }
    }

    public bool Remove(Course course)
    {
        return this.Remove(course.Id);
    }

    #endregion
}
