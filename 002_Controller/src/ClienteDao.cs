/// <summary>
/// Declares the ClienteDao type, which Clientehandler creates; it has no members.
/// </summary>
public class ClienteDao
{
}
