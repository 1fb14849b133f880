namespace IDEA.CommonModels.TestRuns.Panel;

/// <summary>
/// The answer to a panel upload: whether that execution had already been committed.
/// </summary>
public sealed record PanelCommitResult(Guid ExecutionId, bool AlreadyCommitted);
