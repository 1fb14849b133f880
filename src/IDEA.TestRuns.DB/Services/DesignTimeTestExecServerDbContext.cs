/*
 * Lets Entity Framework Core design-time tools build a TestRunDbContext on MySQL from a connection
 * string given on the command line, and registers the MySQL provider's design-time services for
 * those tools.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.Extensions.DependencyInjection;
using MySql.EntityFrameworkCore.Extensions;

namespace IDEA.TestRuns.DB.Services
{
    class DesignTimeTestExecServerDbContext : IDesignTimeDbContextFactory<TestRunDbContext>
    {
        public TestRunDbContext CreateDbContext(string[] args)
        {
            Console.WriteLine("Creating Design Time DB Context, connection string must be passed using Args, e.g. -Args \"{@Conn}\".");
            // Only the first argument is read as the connection string; any further arguments are
            // ignored.
            if (args == null || args.Length == 0)
                throw new ArgumentNullException(nameof(args));

            var connStr = args[0];

            Console.WriteLine("Connection string received.");

            DbContextOptionsBuilder<TestRunDbContext> optionsBuilder = new DbContextOptionsBuilder<TestRunDbContext>();

            optionsBuilder.UseMySQL(connStr);

            return new TestRunDbContext(optionsBuilder.Options);
        }

        /// <summary> As a temporary solution for running MySql based migrations </summary>
        internal class MysqlEntityFrameworkDesignTimeServices : IDesignTimeServices
        {
            public void ConfigureDesignTimeServices(IServiceCollection serviceCollection)
            {
                // The MySQL provider services are added first; TryAddCoreServices then adds
                // relational design services only where none are registered yet.
                serviceCollection.AddEntityFrameworkMySQL();
                new EntityFrameworkRelationalDesignServicesBuilder(serviceCollection).TryAddCoreServices();
            }
        }

    }
}
