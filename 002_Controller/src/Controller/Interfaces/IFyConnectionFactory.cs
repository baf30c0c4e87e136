namespace Controller.Interfaces;

/// <summary>
/// It build connections to a user’s databases.
/// </summary>
public interface IFyConnectionFactory
{
	/// <summary>
	/// An open configured connection to a user's database.
	/// </summary>
	System.Data.IDbConnection buildConnectionForFY(int fyCode);
}
