// The type of LicenseData.State (A0078013.cs), which no file declares. The files name none of its
// values, so none are declared here.
public enum H4946AAE
{
}
