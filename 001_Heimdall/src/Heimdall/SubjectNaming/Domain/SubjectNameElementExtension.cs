/*
 * Finds where an element type sits in a transformation sequence, matching by full lowercase name
 * or by the type's Transformation value. A type with no match gets the sequence length, ranking
 * after all listed types.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Heimdall.SubjectNaming.Domain
{
    public static class SubjectNameElementExtension
    {
        public static int TransformationSequencePosition(
            IEnumerable<Transformation> sequence, SubjectNameElementType elementType)
        {
            var indexInSequence = sequence.ToList()
                .FindIndex(trans => trans.Is(elementType) || trans.Value == new Transformation(elementType).Value);

            if (indexInSequence == -1)
                indexInSequence = sequence.Count();

            return indexInSequence;
        }
    }
}
