using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Controller.DTOs;
using Controller.Helpers;
using Controller.Reports.ReportRegistry;

namespace Controller.Reports
{
    /// <summary>
    /// Opens reports by menu code, report id or ready-made options. It fills the report options
    /// from the ReportRegistry definition, lets the caller adjust them, and hands them to the
    /// Presenter, which the program's window layer sets to open its report grid (the options
    /// screen first, unless showOptions is false).
    /// </summary>
    public class ReportLauncher
    {
        /// <summary>
        /// Opens a report on screen: the options, the option ids to offer, and whether the options
        /// screen is shown first. Returns false when the report could not be opened.
        /// </summary>
        public static Func<RepOptionsDTO, List<int>, bool, bool> Presenter;

        private readonly ReportDefinition m_Def;

        public ReportLauncher(ReportDefinition def)
        {
            m_Def = def;
        }

        /// <summary>
        /// Builds the options from the definition, puts preSelectedAccount in the first master
        /// filter, applies configure, and opens the report with the given option ids (the
        /// definition's defaults when null).
        /// </summary>
        public bool Launch(string preSelectedAccount, Action<RepOptionsDTO> configure, List<int> options)
        {
            if (m_Def == null) return false;
            RepOptionsDTO repOpt = BuildOptions(m_Def);
            if (!string.IsNullOrEmpty(preSelectedAccount))
                repOpt.MasterName1 = preSelectedAccount;
            configure?.Invoke(repOpt);
            return Show(repOpt, options ?? new List<int>(m_Def.DefaultOptions), true);
        }

        public static RepOptionsDTO BuildOptions(ReportDefinition def)
        {
            RepOptionsDTO repOpt = new RepOptionsDTO();
            CommonFnc.initRepOptFields(repOpt, false);
            repOpt.RepID = def.RepID;
            repOpt.tmpOrgRepID = def.RepID;
            repOpt.CsrName = def.CsrName;
            repOpt.ProjectName = def.ProjectName;
            repOpt.Caption = def.Caption;
            repOpt.RepTitle = def.Caption;
            repOpt.ShowOnLV = def.ShowOnLV;
            repOpt.lvwAllowSorting = def.AllowSorting;
            repOpt.UsedForScrRepOnly = def.UsedForScrRepOnly;
            repOpt.SmallFont = def.SmallFont;
            repOpt.RepOptions = new List<int>(def.DefaultOptions);
            repOpt.StoredFormatOptions = def.FormatOptions;
            def.InitializeOptions?.Invoke(repOpt);
            return repOpt;
        }

        public static bool LaunchByMenuCode(string menuCode, string preSelectedAccount = "", Action<RepOptionsDTO> configure = null)
        {
            ReportDefinition def = ReportRegistry.ReportRegistry.GetByMenuCode(menuCode);
            return def != null && new ReportLauncher(def).Launch(preSelectedAccount, configure, null);
        }

        public static bool LaunchByRepID(int repID, string preSelectedAccount = "", Action<RepOptionsDTO> configure = null)
        {
            ReportDefinition def = ReportRegistry.ReportRegistry.GetByRepID(repID);
            return def != null && new ReportLauncher(def).Launch(preSelectedAccount, configure, null);
        }

        /// <summary>
        /// Opens a drill-down report with options the caller has already filled; the options
        /// screen is shown with the registered option ids of that report.
        /// </summary>
        public static bool LaunchSubReport(int repID, RepOptionsDTO repOpt)
        {
            if (repOpt == null) return false;
            repOpt.RepID = repID;
            ReportDefinition def = ReportRegistry.ReportRegistry.GetByRepID(repID);
            List<int> options = def != null ? new List<int>(def.DefaultOptions) : (repOpt.RepOptions ?? new List<int>());
            return Show(repOpt, options, true);
        }

        /// <summary>
        /// Opens the report straight into its grid, without the options screen.
        /// </summary>
        public static bool LaunchSubReportDirect(int repID, RepOptionsDTO repOpt)
        {
            if (repOpt == null) return false;
            repOpt.RepID = repID;
            return Show(repOpt, repOpt.RepOptions ?? new List<int>(), false);
        }

        private static bool Show(RepOptionsDTO repOpt, List<int> options, bool showOptions)
        {
            Func<RepOptionsDTO, List<int>, bool, bool> presenter = Presenter;
            return presenter != null && presenter(repOpt, options, showOptions);
        }

        private static readonly Regex FilePathInMessage =
            new Regex(@"(?:[A-Za-z]:\\|\\\\)[^\r\n""<>|*?]*?\.[A-Za-z0-9]{1,5}(?=$|[\s""'.,;)])", RegexOptions.Compiled);

        /// <summary>
        /// The file a result message names, such as "File created successfully at C:\x\a.json",
        /// or the message itself when it is a path; null when it names none.
        /// </summary>
        public static string TryExtractFilePathFromMessage(string message)
        {
            if (string.IsNullOrWhiteSpace(message)) return null;
            string trimmed = message.Trim().Trim('"');
            if (File.Exists(trimmed)) return trimmed;
            Match m = FilePathInMessage.Match(message);
            return m.Success ? m.Value.Trim() : null;
        }
    }
}
