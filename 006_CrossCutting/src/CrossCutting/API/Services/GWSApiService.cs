namespace CrossCutting.API.Services
{
    /// <summary>
    /// The GST web service client type that Controller's A0078013 delegate (CreateGwsApiService) returns.
    /// Nothing calls a member of it; GWS requests go through ApiClient with ApiServiceType.GWS.
    /// </summary>
    public class GWSApiService
    {
    }
}
