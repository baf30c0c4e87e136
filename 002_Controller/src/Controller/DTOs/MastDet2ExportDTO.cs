/*
 * Carries the export options for master details: master type, file name, export format and
 * overwrite flag. It also holds group and mc code filters, a fromDate and toDate with a
 * useDateRange flag, and include flags for opening, address, optional fields, hidden items,
 * groups, child groups and alias.
 */
using System;

namespace Controller.DTOs
{
    public partial class MastDet2ExportDTO
    {
		private int masterType;

		private string fileName;

		private long groupCode;

		private bool includeOpening;

		private bool includeAddress;

		private bool includeOptionalFields;

		private bool useDateRange;

		private DateTime fromDate;

		private DateTime toDate;

		private bool includeHidden;

		private bool includeGroups;

		private bool includeAlias;

		private int exportFormat;

		private long mcCode;

		private bool includeChildGroups;

		private bool overwriteFile;
	}
}
