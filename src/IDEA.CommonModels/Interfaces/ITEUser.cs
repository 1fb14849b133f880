namespace IDEA.CommonModels.Interfaces;

/// <summary>
/// A user of the test executive.
/// </summary>
public interface ITEUser : IKeyData
{
    string Name { get; }
    WorkerUserLevel AccessLevel { get; }
    string Password { get; }
}
