using IDEA.CommonModels.Tests;

namespace IDEA.CommonModels.Interfaces;

/// <summary>
/// The result of one step of a test run, a node of the run's step-result tree.
/// </summary>
public interface ITEStepResult
{
    string StepName { get; }
    string MethodName { get; }
    string StateName { get; }
    int Position { get; }
    bool Passed { get; }
    StepFailType? FailType { get; }
    int Attempts { get; }
    DateTime StartTime { get; }
    double DurationInSeconds { get; }
    string Details { get; }
    StepTimeoutState TimeoutCondition { get; }
    StepMaxAttemptsState MaxAttemptsCondition { get; }

    /// <summary>The parent result, null for the root.</summary>
    ITEStepResult Parent { get; }

    IEnumerable<ITEStepResult> Children { get; }
}
