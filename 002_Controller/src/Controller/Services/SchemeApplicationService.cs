/*
 * Service over the scheme-master repository. Its nested ClubbedSchemeMatch records one scheme with
 * the ParticipatingSrNos involved, a TotalValue and the WinningDetail.
 */
using System.Collections.Generic;
using Controller.DTOs;
using Controller.Interfaces;

namespace Controller.Services
{
    public partial class SchemeApplicationService
    {
        private readonly ISchemeMastRepository schemeMastRepository;

        /// <summary>
        /// Plain mutable class with public fields. ParticipatingSrNos has no initializer and stays
        /// null until a list is assigned.
        /// </summary>
        public class ClubbedSchemeMatch
        {
            public SchemeMasterDTO Scheme;

            public List<int> ParticipatingSrNos;

            public double TotalValue;

            public SchemeDetailDTO WinningDetail;
        }
    }
}
