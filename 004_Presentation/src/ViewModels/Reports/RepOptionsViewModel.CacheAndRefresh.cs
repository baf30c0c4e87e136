/*
 * Keeps a static cache of master code and name per save key, shared by all instances, next to the
 * option values this view model saves. SaveCurrentOptions stores values under a derived key and
 * caches master info under that same key, which TryGetCachedMasterInfo reads back;
 * ClearStaticCaches empties the cache and zeroes SessionRetFillingFreq. The remaining methods
 * rebuild, replace or update the bound option controls.
 */
#nullable disable
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Controller.DTOs;
using Controller.Helpers;

namespace Presentation.ViewModels.Reports
{
    public partial class RepOptionsViewModel : ViewModelBase
    {
        // Clears the cached master info and resets the session flag.
        public static void ClearStaticCaches()
        {
            s_cachedMasterInfo.Clear();
            SessionRetFillingFreq = 0;
        }

        public static bool TryGetCachedMasterInfo(int repID, out long masterCode, out string masterName)
        {
            if (s_cachedMasterInfo.TryGetValue(repID, out var cached))
            {
                masterCode = cached.Item1;
                masterName = cached.Item2;
                return true;
            }
            masterCode = 0;
            masterName = "";
            return false;
        }

        /// <summary>
        /// Saves the current option values and caches the selected master info.
        /// </summary>
        public void SaveCurrentOptions()
        {
            try
            {
                if (m_Repopt != null && m_Options != null)
                {
                    // Key precedence: a positive RepOptSaveID wins, then a non-negative
                    // tmpOrgRepID, then m_RepID. For example, RepOptSaveID 0 and tmpOrgRepID 0
                    // gives key 0 rather than m_RepID; tmpOrgRepID -1 falls through to m_RepID.
                    int saveKey = m_Repopt.RepOptSaveID > 0 ? m_Repopt.RepOptSaveID : (m_Repopt.tmpOrgRepID >= 0 ? m_Repopt.tmpOrgRepID : m_RepID);
                    OtherServices.saveRepOptionValues(
                        m_Repopt, saveKey, 1, m_Options, m_FormatName ?? "");
                    // Master info is cached only when both code and name are set, so an empty
                    // selection leaves any earlier entry for this key in place.
                    if (m_Repopt.tmpMasterCode1 != 0 && !string.IsNullOrEmpty(m_Repopt.MasterName1))
                        s_cachedMasterInfo[saveKey] = (m_Repopt.tmpMasterCode1, m_Repopt.MasterName1);
                }
            }
            catch { }
        }

        /// <summary>
        /// Rebuilds the option rows from m_Options.
        /// </summary>
        public void RefreshOptionControls()
        {
            if (m_Options != null && m_Repopt != null)
                setInputControls();
        }

        public void SetManualOptionControls(ObservableCollection<RepOptionControlInfo> controls)
        {
            m_OptionControls = controls;
            // The whole collection is swapped, so the change notification lets bindings switch to
            // the new instance.
            OnPropertyChanged(nameof(OptionControls));
        }

        public void SyncDateControlValues(DateTime from, DateTime to)
        {
            if (m_OptionControls == null) return;
            foreach (var ctrl in m_OptionControls)
            {
                if (ctrl.ControlType != RepOptionControlType.Date) continue;
                // Date controls with other option ids keep their current value.
                switch (ctrl.OptionId)
                {
                    case 1:
                    case 4:
                    case 8:  // start date
                        ctrl.DateValue = from;
                        break;
                    case 2:
                    case 5:
                    case 9:  // end date
                        ctrl.DateValue = to;
                        break;
                }
            }
        }
    }
}
