using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.Tests;

namespace IDEA.CommonModels.TestRuns.Panel;

/// <summary>
/// A step result of a panel scope with its child results.
/// </summary>
public sealed class PanelStep : ITEStepResult
{
    public string StepName { get; init; }
    public string MethodName { get; init; }
    public string StateName { get; init; }
    public int Position { get; init; }
    public bool Passed { get; init; }
    public StepFailType? FailType { get; init; }
    public int Attempts { get; init; }
    public DateTime StartTime { get; init; }
    public double DurationInSeconds { get; init; }
    public string Details { get; init; }
    public StepTimeoutState TimeoutCondition { get; init; } = StepTimeoutState.TimeoutNotDefined;
    public StepMaxAttemptsState MaxAttemptsCondition { get; init; } = StepMaxAttemptsState.MaxAttemptsStateNotDefined;
    public IReadOnlyList<PanelStep> Children { get; init; } = [];

    // The payload holds the tree from its roots down: a step keeps no link to its parent.
    ITEStepResult ITEStepResult.Parent => null;

    IEnumerable<ITEStepResult> ITEStepResult.Children => Children;
}
