/*
 * Passes company queries to the company repository and document pagination to the document
 * repository, adding no logic beyond the await.
 */
using NorroTo.Domain.Interface;
using System.Threading.Tasks;
using NorroTo.Domain.Enums;

namespace NorroTo.Services
{
    public class CompanyService : ICompanyService
    {
        private readonly ICompanyRepository _repository;
        /// <summary>
        /// Unlike _repository, this field is public; GetPagination is its only user here.
        /// </summary>
        public readonly IDocumentRepository _DocumentRepository;


        public CompanyService (ICompanyRepository repository, IDocumentRepository DocumentRepository)
        {
            _repository = repository;
            _DocumentRepository = DocumentRepository;
        }

        /// <summary>
        /// page, count, agreementId and type go to the document repository unchanged, and its
        /// dynamic result is returned as is.
        /// </summary>
        public async Task<dynamic> GetPagination(int page, int count, int agreementId,CompanyType type)
        {
            return await _DocumentRepository.GetPagination(page, count, agreementId, type);
        }

        /// <summary>
        /// These decimal getters take no arguments; each returns the value the repository computes
        /// or stores.
        /// </summary>
        public async Task<decimal> GetAdditionalСharges()
        {
            return await _repository.GetAdditionalСharges();
        }

        public async Task<Company> GetAsync()
        {
            return await _repository.GetAsync();
        }

        public async Task<Company> GetWhereId(int id)
        {
            return await _repository.GetWhereId(id);
        }

        public async Task<decimal> GetLoyaltyPercentage()
        {
            return await _repository.GetLoyaltyPercentage();
        }

        public async Task<decimal> GetLossReturn()
        {
            return await _repository.GetLossReturn();
        }

        public async Task<Company> GetLast()
        {
            return await _repository.GetLast();
        }
    }
}
