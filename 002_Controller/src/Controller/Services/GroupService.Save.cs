using Controller.DTOs;
using Controller.Helpers;
using Controller.Interfaces;
using Controller.Registry;
using Domain.Entities;

namespace Controller.Services
{
    /// <summary>
    /// Saving a group of the group screen (GroupMast): account groups (type 1) and item groups (type 5) are
    /// master rows of that type with their name, alias and parent group (the code of ParentGroupName among the
    /// groups of the same type), written through the group repository with the whole DTO kept beside them.
    /// </summary>
    public partial class GroupService
    {
        private IGroupRepository groupRepository;

        private IGroupRepository GroupRepo => groupRepository ?? (groupRepository = ServiceRegistry.Resolve<IGroupRepository>());

        public bool CreateGroup(short grpType, GroupMastDTO dto, ref string errorMessage)
        {
            bool ok = GroupRepo.createGroup(toEntity(grpType, dto), ref errorMessage);
            if (ok) keepDTO(grpType, dto);
            return ok;
        }

        /// <summary>oldName is the group's name before the change.</summary>
        public bool ModifyGroup(short grpType, string oldName, GroupMastDTO dto, ref string errorMessage)
        {
            bool ok = GroupRepo.modifyGroup(oldName, toEntity(grpType, dto), ref errorMessage);
            if (ok) keepDTO(grpType, dto);
            return ok;
        }

        /// <summary>The rest of the group (accounts, HSN, tax category, credit limit ...) is kept whole with it.</summary>
        private void keepDTO(short grpType, GroupMastDTO dto)
        {
            dto.Code = MasterHelper.MasterName2CodeIfExist(dto.Name, grpType);
            GroupRepo.saveGroupDTO(dto.Code, dto);
        }

        private static Master1Entity toEntity(short grpType, GroupMastDTO dto)
        {
            int parent = string.IsNullOrWhiteSpace(dto.ParentGroupName) ? 0 : MasterHelper.MasterName2CodeIfExist(dto.ParentGroupName.Trim(), grpType);
            return new Master1Entity
            {
                MasterType = grpType,
                Name = dto.Name?.Trim(),
                Alias = dto.Alias?.Trim(),
                ParentGroupCode = parent > 0 ? (int?)parent : null
            };
        }
    }
}
