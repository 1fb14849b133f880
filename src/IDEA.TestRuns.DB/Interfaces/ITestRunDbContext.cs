namespace IDEA.TestRuns.Interfaces;

/// <summary>
/// A database context that persists test run results.
/// </summary>
public interface ITestRunDbContext
{
}
