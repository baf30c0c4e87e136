/*
 * Handler that wraps another handler instead of a DAO. Its _macrocambioDao field holds a
 * MacrocambioHandler created at construction.
 */
using RestSharp;
using Microsoft.Ajax.Utilities;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Web.Http;
using CrossCutting;
using Domain;

public class MacrocambiosHandler
{
    private readonly MacrocambioHandler _macrocambioDao;

    public MacrocambiosHandler()
    {
        _macrocambioDao = new MacrocambioHandler();
    }
}
