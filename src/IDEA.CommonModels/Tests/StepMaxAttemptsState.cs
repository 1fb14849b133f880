namespace IDEA.CommonModels.Tests;

/// <summary>
/// The maximum-attempts condition of a step (stored as TINYINT UNSIGNED).
/// </summary>
public enum StepMaxAttemptsState : byte
{
    MaxAttemptsStateNotDefined = 255
}
