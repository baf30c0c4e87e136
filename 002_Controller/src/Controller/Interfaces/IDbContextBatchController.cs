namespace Controller.Interfaces;

/// <summary>
/// It provides a command-level boundary around save operations.
/// </summary>
public interface IDbContextBatchController
{
	/// <summary>
	/// Begins a new batch of operations.
	/// </summary>
	void BeginBatch();

	/// <summary>
	/// Ends the current batch of operations.
	/// </summary>
	void EndBatch(bool commit);
}
