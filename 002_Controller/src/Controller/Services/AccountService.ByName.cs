using Controller.DTOs;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// Account master looked up by name, as the voucher and master screens use it.
    /// </summary>
    public partial class AccountService
    {
        /// <summary>
        /// The account with the name as the whole AccountDTO the account screens saved (address, GSTIN, PAN ...
        /// with the code, name, alias, print name, master type and parent group of its master row), so a form
        /// loaded for modifying saves every detail back; null when there is none.
        /// </summary>
        public AccountDTO getAccountByName(string name)
        {
            if (string.IsNullOrWhiteSpace(name))
                return null;
            return _repository.getAccountDTOByName(name.Trim());
        }

        /// <summary>The columns of a master row that AccountDTO names; the parent group's name comes from its row.</summary>
        internal static AccountDTO toAccountDTO(Master1Entity m)
        {
            if (m == null)
                return null;
            var dto = new AccountDTO
            {
                Code = m.Code,
                Name = m.Name,
                Alias = m.Alias,
                PrintName = m.PrintName,
                MasterType = m.MasterType,
                tmpParentGrpCode = m.ParentGroupCode ?? 0
            };
            if (m.ParentGroupCode.HasValue && m.ParentGroupCode.Value > 0 && ServiceRegistry.IsRegistered<IMastListingRepository>())
                dto.ParentGroup = ServiceRegistry.Resolve<IMastListingRepository>().getMaster1ByCode(m.ParentGroupCode.Value)?.Name;
            return dto;
        }
    }
}
