using System.Text.Json;

namespace IDEA.CommonModels.TestRuns.Panel;

/// <summary>
/// An upload of a panel execution: its data serialized once, so the same data always gives the same payload.
/// </summary>
public sealed class PanelUpload
{
    public Guid ExecutionId { get; }

    /// <summary>The upload's data as JSON, stored as it is and compared to detect a re-upload.</summary>
    public string Payload { get; }

    public PanelUpload(PanelUploadData data)
    {
        ArgumentNullException.ThrowIfNull(data);
        ExecutionId = data.ExecutionId;
        Payload = JsonSerializer.Serialize(data);
    }

    /// <summary>Reads the upload's data from its payload.</summary>
    public PanelUploadData Read()
    {
        return JsonSerializer.Deserialize<PanelUploadData>(Payload)!;
    }
}
