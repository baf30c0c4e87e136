/// <summary>
/// Declares the FacturaElectronicaDao type; the class has no fields or methods.
/// </summary>
public class FacturaElectronicaDao
{
}
