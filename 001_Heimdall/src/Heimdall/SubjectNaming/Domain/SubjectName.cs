/*
 * Immutable pair of an original and a transformed subject name. TransformedName splits the
 * transformed text on underscores into elements and returns the task key element, or None.
 */
using System;
using System.Linq;


namespace Heimdall.SubjectNaming.Domain
{
    public struct SubjectName
    {
        public string Original { get; }

        public string Transformed { get; }

        public SubjectName(string original, string transformed)
        {
            Original = original;
            Transformed = transformed;
        }

        #region Should be inside an Extension class

        public SubjectNameElement TransformedName
        {
            get { return doget(Transformed); }
        }

        private SubjectNameElement doget(string text)
        {            
            // Parsing reruns on every access. An empty piece, as from a doubled, leading or
            // trailing underscore, makes FromString throw ArgumentException.
            var elements = (from elemString in text.Split(new[] { SubjectNameElement.SEPARATOR }, StringSplitOptions.None)
                            select SubjectNameElement.FromString(elemString)).ToList();

            // "project=abc_taskkeyvalue=K1" gives two elements and returns the second, whose Value
            // is K1. A single element yields None unless it equals StepBegin in name, value and
            // type.
            if (elements.Count < 2 && !(elements.Count == 1 && elements[0].Equals(SubjectNameElement.StepBegin)))
                return SubjectNameElement.None;

            // Gives None if no element has type TaskKeyValue. All matches share one Position, so
            // ordering does not pick among them.
            return (from elem in elements
                    where elem.ElementType == SubjectNameElementType.TaskKeyValue
                    orderby elem.Position descending 
                    select elem).DefaultIfEmpty(SubjectNameElement.None).First();
        }


        #endregion

    }
}
