namespace Presentation.Views
{
    /// <summary>
    /// How the IMS invoice tagging screen is opened from the menu (MainWindowViewModel.CommonPages.cs): party-wise
    /// or date-wise.
    /// </summary>
    public enum IMSInvoiceTaggingFormType
    {
        PartyWise,
        DateWise
    }
}
