/*
 * Holds the values of one row in the bill serial number table and tells bound views when they
 * change. Each property with a backing field stores the new value, then calls onPropertyChanged,
 * which raises PropertyChanged with that property's own name so a binding refreshes just that
 * column. The event fires on every assignment, even when the value is unchanged. AutoSrNo is a
 * plain auto-property, so setting it tells no listener. Rows share no state, and no call order is
 * required.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Presentation.ViewModels;

/// <summary>
/// ViewModel representing a row in the bill serial number table.
/// </summary>
public class SerialDetailViewModel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    /// <summary>
    /// CallerMemberName makes the compiler pass the calling property's name, so assigning MainQty
    /// raises the event with "MainQty" and setters need not repeat their names. The
    /// null-conditional invoke does nothing while no view has subscribed.
    /// </summary>
    private void onPropertyChanged([CallerMemberName] string? name = "") => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

    private int _rowNumber;
    public int RowNumber
    {
        get => _rowNumber;
        set
        {
            _rowNumber = value;
            onPropertyChanged();
        }
    }

    /// <summary>
    /// Unlike the other properties, setting this raises no PropertyChanged, so a bound view is not
    /// told of a new value.
    /// </summary>
    public long AutoSrNo { get; set; }

    private string? _itemSerialNumber;
    public string? ItemSerialNumber
    {
        get => _itemSerialNumber;
        set
        {
            _itemSerialNumber = value;
            onPropertyChanged();
        }
    }

    /// <summary>
    /// This is the only numeric value among the quantity and price fields. AltQty, MRP and
    /// SalePrice hold text, so any arithmetic on them needs the caller to parse them first.
    /// </summary>
    private double _mainQty;
    public double MainQty
    {
        get => _mainQty;
        set
        {
            _mainQty = value;
            onPropertyChanged();
        }
    }

    private string? _altQty;
    public string? AltQty
    {
        get => _altQty;
        set
        {
            _altQty = value;
            onPropertyChanged();
        }
    }

    private string? _mrp;
    public string? MRP
    {
        get => _mrp;
        set
        {
            _mrp = value;
            onPropertyChanged();
        }
    }

    private string? _salePrice;
    public string? SalePrice
    {
        get => _salePrice;
        set
        {
            _salePrice = value;
            onPropertyChanged();
        }
    }

    /// <summary>
    /// Description1 through Description10 follow the same pattern, and each raises PropertyChanged
    /// with its own name.
    /// </summary>
    private string? _description1;
    public string? Description1
    {
        get => _description1;
        set
        {
            _description1 = value;
            onPropertyChanged();
        }
    }
    private string? _description2;
    public string? Description2
    {
        get => _description2;
        set
        {
            _description2 = value;
            onPropertyChanged();
        }
    }
    private string? _description3;
    public string? Description3
    {
        get => _description3;
        set
        {
            _description3 = value;
            onPropertyChanged();
        }
    }
    private string? _description4;
    public string? Description4
    {
        get => _description4;
        set
        {
            _description4 = value;
            onPropertyChanged();
        }
    }
    private string? _description5;
    public string? Description5
    {
        get => _description5;
        set
        {
            _description5 = value;
            onPropertyChanged();
        }
    }
    private string? _description6;
    public string? Description6
    {
        get => _description6;
        set
        {
            _description6 = value;
            onPropertyChanged();
        }
    }
    private string? _description7;
    public string? Description7
    {
        get => _description7;
        set
        {
            _description7 = value;
            onPropertyChanged();
        }
    }
    private string? _description8;
    public string? Description8
    {
        get => _description8;
        set
        {
            _description8 = value;
            onPropertyChanged();
        }
    }
    private string? _description9;
    public string? Description9
    {
        get => _description9;
        set
        {
            _description9 = value;
            onPropertyChanged();
        }
    }
    private string? _description10;
    public string? Description10
    {
        get => _description10;
        set
        {
            _description10 = value;
            onPropertyChanged();
        }
    }
}
