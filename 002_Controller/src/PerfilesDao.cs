/*
 * Declares the PerfilesDao type with no fields or methods.
 */
using System.Data.SqlClient;

public class PerfilesDao
{
}
