namespace IDEA.CommonModels.TestRuns.Transport;

/// <summary>
/// The test result a query asks for.
/// </summary>
public enum TestResultType
{
    Any,
    Pass,
    Fail
}
