using System.Data.Common;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace IDEA.Databases.Models;

/// <summary>
/// MySql.EntityFrameworkCore takes the migration lock with GET_LOCK(name, -1), meant as "wait without limit": MariaDB
/// answers NULL to a negative timeout, and answers an INT where the provider reads a long. This gives the lock a
/// non-negative timeout and hands its result back as a long.
/// </summary>
internal sealed class MariaDbMigrationLockInterceptor : DbCommandInterceptor
{
    public static readonly MariaDbMigrationLockInterceptor Instance = new();

    private const string NoLimitLock = "GET_LOCK('__EFMigrationsLock',-1)";
    private const string DayLongLock = "GET_LOCK('__EFMigrationsLock',86400)";

    public override InterceptionResult<object> ScalarExecuting(DbCommand command, CommandEventData eventData, InterceptionResult<object> result)
    {
        command.CommandText = command.CommandText.Replace(NoLimitLock, DayLongLock);
        return result;
    }

    public override ValueTask<InterceptionResult<object>> ScalarExecutingAsync(DbCommand command, CommandEventData eventData, InterceptionResult<object> result, CancellationToken cancellationToken = default)
    {
        return ValueTask.FromResult(ScalarExecuting(command, eventData, result));
    }

    public override object ScalarExecuted(DbCommand command, CommandExecutedEventData eventData, object result)
    {
        return result is int lockResult && command.CommandText.Contains(DayLongLock) ? (long)lockResult : result;
    }

    public override ValueTask<object> ScalarExecutedAsync(DbCommand command, CommandExecutedEventData eventData, object result, CancellationToken cancellationToken = default)
    {
        return ValueTask.FromResult(ScalarExecuted(command, eventData, result));
    }
}
