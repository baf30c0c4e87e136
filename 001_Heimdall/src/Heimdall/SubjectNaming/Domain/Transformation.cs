/*
 * Short code for an element type, which List uses to rank types by position. The code is the
 * lowercased first letter of the type name, except for TaskKeyValue, which keeps its full
 * lowercased name.
 */
using System.Collections.Generic;

namespace Heimdall.SubjectNaming.Domain
{
    public struct Transformation
    {
        public string Value { get; }

        public static List<Transformation> List()
        {
            return new List<Transformation>()
            {
                new Transformation(SubjectNameElementType.Project),
                new Transformation(SubjectNameElementType.Counter),
                new Transformation(SubjectNameElementType.Task),
                new Transformation(SubjectNameElementType.TaskKeyValue),
                new Transformation(SubjectNameElementType.Environment),
                new Transformation(SubjectNameElementType.DateOfGeneration),
            };
        }

        public Transformation(SubjectNameElementType origin)
        {
            // Without this exception, Task and TaskKeyValue would both map to t, and TaskKeyValue
            // would rank at Task's index 2.
            Value = SubjectNameElementType.TaskKeyValue == origin
                ? origin.ToString().ToLower()
                : origin.ToString().ToLower().Substring(0, 1);
        }

        public bool Is(SubjectNameElementType type)
        {
            return type.ToString().ToLower() == Value;
        }
    }
}
