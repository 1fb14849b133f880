using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.Utilities;

namespace IDEA.CommonModels.Extensions;

public static class NameDataExtensions
{
    /// <summary>
    /// Renames <paramref name="item"/> to a name that no other item of <paramref name="items"/> has.
    /// </summary>
    public static void SetValidName<T>(this IEnumerable<T> items, T item) where T : INameData
    {
        item.Name = NameDataUtlities.GetValidName(items.Where(other => !ReferenceEquals(other, item)).Select(other => other.Name), item.Name);
    }
}
