namespace Domain.Services
{
    using System.Collections.Generic;
    using System.Linq;
    using Domain.Models;
    using Domain.Models.Intefaces;

    /// <summary>
    /// Performs certificates ans participants sorting
    /// </summary>
    public static class Sorter
    {
        /// <summary>
        /// Performs certificates sorting
        /// </summary>
        /// <param name="certificates">List of certificates</param>
        /// <param name="pageSize">Size of the page</param>
        /// <param name="page">Page number</param>
        /// <param name="column">The name of the table column for sorting</param>
        /// <param name="order">Sorting order</param>
        public static void SortAllCertificates<T>(this IQueryable<T> certificates, int pageSize, int page, string column, string order)
        {
        }

        /// <summary>
        /// Performs participants sorting
        /// </summary>
        /// <param name="participants">List of participants</param>
        /// <param name="column">The name of the table column for sorting</param>
        /// <param name="order">Sorting order</param>
        public static void SortAllParticipants(this IEnumerable<Participant> participants, string column, string order)
        {
        }
    }
}
