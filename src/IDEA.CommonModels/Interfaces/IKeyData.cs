namespace IDEA.CommonModels.Interfaces;

/// <summary>
/// Data identified by an integer key.
/// </summary>
public interface IKeyData
{
    int Id { get; set; }
}
