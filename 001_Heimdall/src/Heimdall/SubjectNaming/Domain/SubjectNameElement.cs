/*
 * One underscore-separated part of a subject name: a name, an optional value and a type parsed
 * from the name. FromString builds it from text, ToString renders it by type, and Position ranks
 * its type by Transformation.List order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Heimdall.SubjectNaming.Domain
{
    public struct SubjectNameElement
    {
        public const string SEPARATOR = "_";

        public string Name { get; }
        public string Value { get; }
        
        public SubjectNameElementType ElementType { get; }
        
        /// <summary>
        /// Recomputed on each access: Project gives 0, TaskKeyValue 3, and Undefined, which is
        /// absent from the list, gives 6.
        /// </summary>
        public int Position => SubjectNameElementExtension.TransformationSequencePosition(
                                Transformation.List(),
                                ElementType);

        /// <summary>
        /// Sentinel with name "-" and a null value, so its ToString returns null.
        /// </summary>
        public static readonly SubjectNameElement None = new SubjectNameElement("-", null);

        public static readonly SubjectNameElement StepBegin 
            = new SubjectNameElement("step", "", SubjectNameElementType.Counter);
        
        public SubjectNameElement(string name, string value, SubjectNameElementType type = SubjectNameElementType.Undefined)
        {
            Name = name;
            Value = value;
            ElementType = type;
        }

        public static SubjectNameElement FromString(string entryString)
        {
            if (string.IsNullOrWhiteSpace(entryString))
                throw new ArgumentException("Must be informed and not empty", nameof(entryString));

            if (!entryString.Contains("="))
                return new SubjectNameElement(entryString, null, SubjectNameElementType.Undefined);

            // Text after a second '=' is dropped: "task=build=x" gives name task, value build and
            // type Task. The type parse ignores case and also accepts numeric names.
            return new SubjectNameElement(
                entryString.Split('=')[0],
                entryString.Split('=')[1],
                Enum.TryParse(entryString.Split('=')[0], true, out SubjectNameElementType type)
                    ? type : SubjectNameElementType.Undefined);
        }

        public override string ToString()
        {
            if (Name == "-" || SubjectNameElementType.TaskKeyValue == ElementType)
                return Value;

            // Counters render without '=', so a Counter named counter with value 3 gives counter3.
            if (SubjectNameElementType.Counter == ElementType)
                return Name + Value;

            return Name + "=" + Value;
        }
    }
}
