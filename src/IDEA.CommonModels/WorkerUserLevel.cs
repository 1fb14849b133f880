namespace IDEA.CommonModels;

/// <summary>
/// Access level of a test executive user, stored as an integer.
/// </summary>
public enum WorkerUserLevel
{
    Operator,
    Administrator
}
