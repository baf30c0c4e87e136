/*
 * Declares two private string fields, a data source and a password.
 */
using System.Data.Entity;
using System.Data.OleDb;
using Domain;

namespace Infrastructure.Database.DatabaseContext
{
    public class AccessConfig
    {
        string FDataSource;
        string FPassword;
    }
}
