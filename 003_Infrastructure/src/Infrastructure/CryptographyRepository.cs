/*
 * Runs read-only queries over enrollments on one context that is created in the constructor and
 * kept for the repository's lifetime, so results reflect what that context tracks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Controller.Interface;
using Domain.Entity;

namespace Infrastructure;

public class CryptographyRepository : ICryptographyRepository
{
    private CryptographyContext _ctx;
    public CryptographyRepository()
    {
        _ctx = new CryptographyContext();
    }
    
    public IEnumerable<Student?> GetStudents()
    {
        var studentIds = _ctx.Enrollments.Select(x => x.Student).Select(x => x.Id).Distinct().ToList();
        // Users whose ids appear in enrollments are loaded and then cast with as, so any matching
        // user that is not a Student comes back as null.
        var students = _ctx.Users.Where(x => studentIds.Contains(x.Id)).ToList().Select(x => x as Student);
        return students;
    }

    public IEnumerable<Course?> GetCourses(int studentId)
    {
        var courses = _ctx.Enrollments.Where(x => x.Student.Id == studentId)
            .Select(x => x.Course).Distinct();
    
        return courses;
    }

    public List<Subject> GetSubjects(int studentId)
    {
        var subjects = _ctx.Enrollments.Where(x => x.Student.Id == studentId)
            .Select(x => x.Course).Select(x => x.Subject).Distinct().ToList();
    
        return subjects;
    }
}
