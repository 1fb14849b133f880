/*
 * Takes one user through create, list, update and removal, saving each step and checking it from a
 * new service, and checks that updating an unknown user throws.
 */
using IDEA.CommonModels;
using IDEA.TestRuns.Services;
using static IDEA.TestRuns.DB.Tests.TestDatabase;

namespace IDEA.TestRuns.DB.Tests;

[Collection("Database")]
public class UserTests
{
    [Fact]
    public void User_IsCreatedListedUpdatedAndRemoved()
    {
        var name = Unique("user");
        using (var service = new TestRunDatabaseService())
        {
            service.CreateIUser(new ServerUser(name, "secret", WorkerUserLevel.Operator));
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            var user = Assert.Single(service.GetUsers(), stored => stored.Name == name);
            Assert.Equal(WorkerUserLevel.Operator, user.AccessLevel);
            // The update is matched by the stored Id, changing password and access level while the
            // name stays the same.
            service.UpdateUserData(new ServerUser(name, "changed", WorkerUserLevel.Administrator, user.Id));
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
        {
            var user = Assert.Single(service.GetUsers(), stored => stored.Name == name);
            Assert.Equal((WorkerUserLevel.Administrator, "changed"), (user.AccessLevel, user.Password));
            service.RemoveIUser(user.Id);
            service.SaveContextChanges();
        }

        using (var service = new TestRunDatabaseService())
            Assert.DoesNotContain(service.GetUsers(), stored => stored.Name == name);
    }

    [Fact]
    public void UpdateUserData_RefusesAnUnknownUser()
    {
        using var service = new TestRunDatabaseService();

        // No user is expected to have Id int.MaxValue, so the update finds nothing to change and
        // throws.
        Assert.Throws<InvalidOperationException>(() => service.UpdateUserData(new ServerUser("nobody", "x", WorkerUserLevel.Operator, int.MaxValue)));
    }
}
