using Controller.DTOs;

namespace Controller.Interfaces;

/// <summary>
/// Abstraction over the import-Excel-config persistence.
/// </summary>
public interface IImportExcelConfigRepository
{
	/// <summary>Load the Import Excel configuration.</summary>
	/// <param name="identificationType"> Integer representing identification column info.</param>
	/// <param name="identificationSubStyle">Integer representing identification style.</param>
	/// <returns>Import Excel configuration as an ImportExcelConfigDTO.</returns>
	ImportExcelConfigDTO Read(short identificationType, short identificationSubStyle);

	/// <summary>Save the Import Excel configuration.</summary>
	/// <param name="config">Updated configuration.</param>
	/// <param name="identificationType">Current identification type, used to locate the target row.</param>
	void Write(ImportExcelConfigDTO config, short identificationType);
}
