using System.Linq;
using Controller.DTOs;
using Newtonsoft.Json;

namespace Infrastructure.Repositories.EF;

/// <summary>
/// Account and item groups as the group screen (GroupMast) loads them for modifying and deleting.
/// </summary>
public partial class MasterServiceRepository
{
    /// <summary>
    /// The group of the code as the group screen last saved it (GroupRepository.saveGroupDTO), with the
    /// code, type, name, alias and parent group of its master row (IsPrimary when it has none); null when
    /// there is no such master.
    /// </summary>
    public GroupMastDTO getGrpMastData(int grpCode)
    {
        var g = byCode(grpCode);
        if (g == null) return null;
        string json = setting(GroupRepository.RECTYPE_GROUP_DTO, grpCode);
        var dto = string.IsNullOrEmpty(json) ? new GroupMastDTO() : JsonConvert.DeserializeObject<GroupMastDTO>(json);
        var parent = g.ParentGroupCode.HasValue && g.ParentGroupCode.Value > 0 ? byCode(g.ParentGroupCode.Value) : null;
        dto.Code = g.Code;
        dto.MasterType = g.MasterType;
        dto.Name = g.Name;
        dto.Alias = g.Alias;
        dto.ParentGroupName = parent?.Name;
        dto.IsPrimary = parent == null;
        return dto;
    }
}
