namespace IDEA.CommonModels.Interfaces;

/// <summary>
/// A test run of one unit as the test executive reports it.
/// </summary>
public interface ITETestRun
{
    string ScriptName { get; }
    int Nest { get; }
    string SerialCode { get; }
    DateTime StartTime { get; }
    DateTime EndTime { get; }
    double DurationInSeconds { get; }
    bool Passed { get; }

    /// <summary>All the step results of the run, the root and its descendants.</summary>
    IEnumerable<ITEStepResult> StepResults { get; }
}
