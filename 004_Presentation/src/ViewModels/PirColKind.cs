namespace Presentation.ViewModels
{
    /// <summary>
    /// Which field of a party-item-rate (PIR) row a grid column shows (frmPIRConfigViewModel builds the columns).
    /// </summary>
    public enum PirColKind
    {
        Item,
        MRP,
        Price,
        PriceDU,
        PricePU,
        Disc,
        CompoundDisc,
        MarkUp,
        CompoundMarkUp
    }
}
