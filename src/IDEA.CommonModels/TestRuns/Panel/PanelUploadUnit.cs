namespace IDEA.CommonModels.TestRuns.Panel;

/// <summary>
/// A unit of the panel.
/// </summary>
public sealed class PanelUploadUnit
{
    public int UnitIndex { get; init; }
    public int VirtualNestIndex { get; init; }
    public string SerialCode { get; init; }
}
