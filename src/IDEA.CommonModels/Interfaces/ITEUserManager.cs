namespace IDEA.CommonModels.Interfaces;

/// <summary>
/// Stores the users of the test executive.
/// </summary>
public interface ITEUserManager
{
    void CreateIUser(ITEUser newUser);
    void RemoveIUser(int userId);
    List<ITEUser> GetUsers();
    void UpdateUserData(ITEUser newData);
}
