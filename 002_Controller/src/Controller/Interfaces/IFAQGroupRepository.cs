namespace Controller.Interfaces;

using Controller.DTOs;

/// <summary>
/// Abstraction over the FAQ-group CRUD surface.
/// </summary>
public interface IFAQGroupRepository
{
	/// <summary>
	/// Creates or updates the FAQ-group master row and its line children.
	/// </summary>
	bool saveFAQGroup(int groupCode, FAQGroupDTO group, int mode, ref string errorMessage);

	/// <summary>
	/// Reads one FAQ-group master plus its linked line children.
	/// </summary>
	FAQGroupDTO loadFAQGroup(int groupCode, short masterType, ref string errorMessage);

	/// <summary>
	/// Returns the last FAQ-group code.
	/// </summary>
	int getLastFAQGroupCode();

	/// <summary>
	/// Checks whether the FAQ group can be deleted. Returns false with a diagnostic
	/// message when it cannot.
	/// </summary>
	bool canDeleteFAQGroup(int groupCode, ref string errorMessage);

	/// <summary>Deletes the FAQ-group master and its line children.</summary>
	bool deleteFAQGroup(int groupCode, ref string errorMessage);

	/// <summary>Reverse lookup: FAQ-group name → master code.</summary>
	int faqGroupName2Code(string name, short masterType);

	/// <summary>
	/// Forward lookup: FAQ-group master code → name.
	/// </summary>
	string faqGroupCode2Name(int groupCode);
}
