using System.ComponentModel;
using System.Linq;

namespace Presentation.ViewModels.Reports;

/// <summary>
/// Return filing status report (3999): the party selection (option 337, its position kept in Int2) decides
/// which of the account name (559) and month (253) controls are shown: 1 one party - the party's name is asked
/// and all its periods are listed, no month; any other choice (2, all parties, the default) - a month is asked,
/// no party (see wirePartyFilingStatusVisibility).
/// </summary>
public partial class RepOptionsViewModel : ViewModelBase
{
    private void UpdatePartyFilingStatusVisibility(int partySelection)
    {
        var accNameControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 559);
        var monthControl = m_OptionControls?.FirstOrDefault(c => c.OptionId == 253);
        bool oneParty = partySelection == 1;
        if (accNameControl != null) accNameControl.IsVisible = oneParty;
        if (monthControl != null) monthControl.IsVisible = !oneParty;
    }

    private void OnPartySelectionChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (!(sender is RepOptionControlInfo control)) return;
        int selection;
        if (e.PropertyName == nameof(RepOptionControlInfo.IntValue)) selection = control.IntValue;
        else if (e.PropertyName == nameof(RepOptionControlInfo.StringValue) && control.DropdownItems != null && control.DropdownItems.Contains(control.StringValue))
            selection = control.DropdownItems.IndexOf(control.StringValue) + 1;   // the combo sets the text; its position is the choice
        else return;
        if (m_Repopt != null) m_Repopt.Int2 = selection;
        UpdatePartyFilingStatusVisibility(selection);
    }
}
