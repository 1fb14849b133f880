namespace IDEA.CommonModels.Tests;

/// <summary>
/// The timeout condition of a step (stored as TINYINT UNSIGNED).
/// </summary>
public enum StepTimeoutState : byte
{
    TimeoutNotDefined = 255
}
