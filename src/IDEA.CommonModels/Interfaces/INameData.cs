namespace IDEA.CommonModels.Interfaces;

/// <summary>
/// Data identified by a name.
/// </summary>
public interface INameData
{
    string Name { get; set; }
}
