namespace IDEA.CommonModels.Tests;

/// <summary>
/// How a step failed, as the test executive codes it (stored as TINYINT UNSIGNED).
/// </summary>
public enum StepFailType : byte
{
}
