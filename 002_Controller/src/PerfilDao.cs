/*
 * Declares the PerfilDao type, which PerfilHandler creates; it has no members.
 */
using System.Data.SqlClient;

public class PerfilDao
{
}
