/*
 * Transformer that keeps Original and inserts a marker after each "step" in Transformed; its xls
 * Save does nothing.
 */
using Heimdall.SubjectNaming.Domain;
using System;
using System.Data;

namespace Heimdall.SubjectNaming.Infra
{
    public class EmptyTransformerAndWriter : ITransformSubjectNames, ICanSaveToXlsFile
    {
        public SubjectName ForStub(SubjectName stubName)
        {
            // The added underscores split into extra elements but keep the task key:
            // "step_taskkeyvalue=K1" still yields K1.
            return new SubjectName(stubName.Original, 
                stubName.Transformed.Replace("step", "step_x_EmptyTransformerAndWriter"));
        }

        public void Save(DataRow row, CanBeWrittenToXls poweredbyMethod)
        {
        }
    }
}
