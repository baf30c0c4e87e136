using Domain.Entities;

namespace Controller.Interfaces;

/// <summary>
/// Contains the database operations used by the group UI for CRUD.
/// </summary>
public interface IGroupRepository
{
	/// <summary>
	/// Creates a group header with the given code and name.
	/// </summary>
	/// <param name="parentCode">The code of the parent control.</param>
	/// <param name="name">
	/// The alias name used to identify and reference this group within the
	/// application.
	/// </param>
	/// <param name="errorMessage">Return parameter for an error message, in case any.</param>
	/// <returns>
	/// true if the group header created successfully; false if the group name or local name already exists.
	/// </returns>
	bool createGroup(short parentCode, string name, ref string errorMessage);

	/// <summary>
	/// Updates the group header to the new names.
	/// </summary>
	/// <param name="groupCode">The code which is going to update.</param>
	/// <param name="name">New name for the group.</param>
	/// <param name="localName">New alias name for the group.</param>
	/// <param name="errorMessage">Return parameter for an error message, in case any.</param>
	/// <returns>
	/// true if the group header modified successfully; false if the group name or alias name already exists.
	/// </returns>
	bool modifyGroup(short groupCode, string name, string localName, ref string errorMessage);

	/// <summary>
	/// Entity overload, which gives no error message, unlike the name-based createGroup overload.
	/// </summary>
	bool createGroup(Master1Entity group);

	/// <summary>
	/// Adds the group (of its MasterType: 1 account group, 5 item group) with every column of group.
	/// </summary>
	bool createGroup(Master1Entity group, ref string errorMessage);

	/// <summary>
	/// Updates every column of the group of group.MasterType named oldName, refusing a name another
	/// group of the type has.
	/// </summary>
	bool modifyGroup(string oldName, Master1Entity group, ref string errorMessage);

	/// <summary>
	/// Keeps the whole group master as the group screen saved it, for the group of that code (read back by
	/// IMasterServiceRepository.getGrpMastData).
	/// </summary>
	void saveGroupDTO(int code, Controller.DTOs.GroupMastDTO dto);

	/// <summary>
	/// To get group name of group for the given group alias name.
	/// </summary>
	/// <param name="groupCode">The code of the group in which the given name belongs to.</param>
	/// <param name="aliasName">Alias name, whose group name is needed.</param>
	/// <returns>Corresponding group name.</returns>
	string getGroupByName(short groupCode, string aliasName);

	/// <summary>
	/// To check if the given group name exists for the given group code.
	/// </summary>
	/// <param name="groupCode">A specific group code.</param>
	/// <param name="groupName">Group name to be checked.</param>
	/// <returns>true if the group name exists for the given group code and false otherwise.</returns>
	bool checkIfGroupExists(short groupCode, string groupName);

	/// <summary>
	/// To check if the given alias name exists for the given group code.
	/// </summary>
	/// <param name="groupCode">A specific group code.</param>
	/// <param name="aliasName">Alias name to be checked.</param>
	/// <returns>true if the alias name exists for the given group code and false otherwise.</returns>
	bool checkIfAliasExists(short groupCode, string aliasName);
}
