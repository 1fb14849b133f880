using Microsoft.EntityFrameworkCore;
using IDEA.TestRuns.Interfaces;
using IDEA.Databases.Interfaces;
using IDEA.Databases.Models;
using System;
using System.Collections.Generic;


namespace IDEA.TestRuns.DB
    {
    /// <summary>
    /// The database context to be used to persist test run results.
    /// </summary>
    public class TestRunDbContext : CustomDbContextBase, ITestRunDbContext
        {
        /// <summary>
        /// The name of the schema to be used for the database context.
        /// </summary>
        public static readonly string SchemaName = "test-exec-results";


        /// <summary>
        /// Gets the database configuration name used for connecting to the test run database.
        /// </summary>
        protected override string ConnSettingName
            {
            get
                {
                return TestRunDbContext.ConnSettingNameStr;
                }
            }


        /// <summary>
        /// The name of the DB connection configuration entry.
        /// </summary>
        public static readonly string ConnSettingNameStr = "TestRunDatabaseService";



        /// <summary>
        /// Initializes a new instance of the <see cref="TestRunDbContext"/> class with the specified options.
        /// </summary>
        /// <param name = "options" > The options to be used by the database context.</param>
        public TestRunDbContext(DbContextOptions options) : base(options, DatabaseServerType.MySQL, typeof(TestRunDbContext).Namespace)
            {
            InitializeDbContext();
            }


        /// <summary>
        /// Initializes a new instance of the <see cref="TestRunDbContext"/> class.
        /// </summary>
        public TestRunDbContext() : base(DatabaseServerType.MySQL, typeof(TestRunDbContext).Namespace)
            {
            InitializeDbContext();
            }


        /// <summary>
        /// Initializes the database context for the <see cref="TestRunDbContext"/>.
        /// </summary>
        private void InitializeDbContext()
            {
            List<Type> indexTypes = new List<Type>()
                {
                typeof(Scrap),
                typeof(ServerMethod),
                typeof(ServerScript),
                typeof(ServerState),
                typeof(ServerStep),
                typeof(ServerStepResult),
                typeof(ServerTestRun),
                typeof(ServerUser),
                typeof(Tester)
                };

            RegisterIndexTypes(indexTypes);
            Configuration = new DbConfigurationManager(this);
            }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="Tester"/> entities.
        /// </summary>
        public virtual DbSet<Tester> Testers { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerScript"/> entities.
        /// </summary>
        public virtual DbSet<ServerScript> Scripts { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerTestRun"/> entities.
        /// </summary>
        public virtual DbSet<ServerTestRun> TestRuns { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerStepResult"/> entities.
        /// </summary>
        public virtual DbSet<ServerStepResult> StepResults { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerStep"/> entities.
        /// </summary>
        public virtual DbSet<ServerStep> Steps { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerState"/> entities.
        /// </summary>
        public virtual DbSet<ServerState> States { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerMethod"/> entities.
        /// </summary>
        public virtual DbSet<ServerMethod> Methods { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="Scrap"/> entities.
        /// </summary>
        public virtual DbSet<Scrap> ScrapUnits { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerUser"/> entities.
        /// </summary>
        public virtual DbSet<ServerUser> Users { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerPanelExecution"/> entities.
        /// </summary>
        public virtual DbSet<ServerPanelExecution> PanelExecutions { get; set; }

        /// <summary>
        /// Gets or sets the DbSet of <see cref="ServerPanelPortion"/> entities.
        /// </summary>
        public virtual DbSet<ServerPanelPortion> PanelPortions { get; set; }

        /// <summary>
        /// Gets or sets the database configuration manager for the context.
        /// </summary>
        public IDbConfigurationManager Configuration { get; set; }

        /// <summary>
        /// Configures the model for the <see cref="TestRunDbContext"/>.
        /// </summary>
        /// <param name = "modelBuilder" > The model builder used to configure the context.</param>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
            {
            modelBuilder.Entity<ServerPanelExecution>()
                .Property(e => e.ExecutionId)
                .HasColumnType("varchar(36)")
                .UseCollation("ascii_bin");

            modelBuilder.Entity<ServerTestRun>()
                .Property(e => e.PanelExecutionId)
                .HasColumnType("varchar(36)")
                .UseCollation("ascii_bin");

            modelBuilder.Entity<ServerTestRun>()
                .HasIndex(e => new { e.PanelExecutionId, e.UnitIndex })
                .IsUnique();

            modelBuilder.Entity<ServerTestRun>()
                .HasIndex(e => e.SerialCode);

            modelBuilder.Entity<ServerTestRun>()
                .HasIndex(e => new { e.PanelExecutionId, e.VirtualNestIndex })
                .IsUnique();

            modelBuilder.Entity<ServerTestRun>()
                .HasOne(e => e.PanelExecution)
                .WithMany(e => e.TestRuns)
                .HasForeignKey(e => e.PanelExecutionId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<ServerTestRun>()
                .ToTable(
                    "test_run",
                    table => table.HasCheckConstraint(
                        "CK_test_run_panel_identity",
                        "(`PanelExecutionId` IS NULL AND `UnitIndex` IS NULL AND `VirtualNestIndex` IS NULL) OR (`PanelExecutionId` IS NOT NULL AND `UnitIndex` IS NOT NULL AND `VirtualNestIndex` IS NOT NULL AND `VirtualNestIndex` >= 0)"));

            modelBuilder.Entity<ServerPanelPortion>()
                .Property(e => e.Portion)
                .UseCollation("utf8mb4_bin");

            modelBuilder.Entity<ServerPanelPortion>()
                .HasIndex(e => new { e.TestRunId, e.Portion })
                .IsUnique();

            modelBuilder.Entity<ServerPanelPortion>()
                .HasOne(e => e.TestRun)
                .WithMany(e => e.Portions)
                .HasForeignKey(e => e.TestRunId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ServerPanelPortion>()
                .HasOne(e => e.Tester)
                .WithMany()
                .HasForeignKey(e => e.TesterId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<ServerStepResult>()
                .HasOne(e => e.PanelPortion)
                .WithMany()
                .HasForeignKey(e => e.PanelPortionId)
                .OnDelete(DeleteBehavior.Restrict);

            modelBuilder.Entity<Tester>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<ServerScript>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<ServerTestRun>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<ServerStepResult>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<ServerStep>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<ServerMethod>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<ServerState>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<Scrap>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<ServerUser>()
                .HasKey(e => e.Id);

            modelBuilder.Entity<Tester>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<Tester>()
                .HasMany(e => e.TestRuns)
                .WithOne(e => e.Tester)
                .IsRequired()
                .HasForeignKey(e => e.TesterId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<Tester>()
                .Property(e => e.ProductionLine)
                .HasColumnName("Prod_line");

            modelBuilder.Entity<Tester>()
                .Property(e => e.SerialNumber)
                .HasColumnName("Serial_no");

            modelBuilder.Entity<ServerScript>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<ServerScript>()
                .HasIndex(e => e.Name)
                .IsUnique();

            modelBuilder.Entity<ServerScript>()
                .HasMany(e => e.TestRuns)
                .WithOne(e => e.Script)
                .IsRequired()
                .HasForeignKey(e => e.ScriptId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ServerScript>()
                .HasMany(e => e.Steps)
                .WithOne(e => e.Script)
                .IsRequired()
                .HasForeignKey(e => e.ScriptId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ServerStepResult>()
                .Property(e => e.Details)
                .IsUnicode(false);

            modelBuilder.Entity<ServerStepResult>()
                .Property(e => e.TimeoutCondition)
                .HasDefaultValue(IDEA.CommonModels.Tests.StepTimeoutState.TimeoutNotDefined);

            modelBuilder.Entity<ServerStepResult>()
                .Property(e => e.MaxAttemptsCondition)
                .HasDefaultValue(IDEA.CommonModels.Tests.StepMaxAttemptsState.MaxAttemptsStateNotDefined);

            modelBuilder.Entity<ServerStepResult>()
                .HasMany(e => e.Children)
                .WithOne(e => e.Parent)
                .IsRequired(false)
                .HasForeignKey(e => e.ParentId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ServerStep>()
                .HasMany(e => e.StepResults)
                .WithOne(e => e.Step)
                .IsRequired()
                .HasForeignKey(e => e.StepId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ServerMethod>()
                .HasIndex(e => e.Name)
                .IsUnique();

            modelBuilder.Entity<ServerMethod>()
                .HasMany(e => e.Steps)
                .WithOne(e => e.Method)
                .IsRequired(false)
                .HasForeignKey(e => e.MethodId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<ServerState>()
                .HasIndex(e => e.Name)
                .IsUnique();

            modelBuilder.Entity<ServerState>()
                .HasMany(e => e.Steps)
                .WithOne(e => e.State)
                .IsRequired(false)
                .HasForeignKey(e => e.StateId)
                .OnDelete(DeleteBehavior.SetNull);

            modelBuilder.Entity<ServerTestRun>()
                .Property(e => e.SerialCode)
                .IsUnicode(false);

            modelBuilder.Entity<ServerTestRun>()
                .Property(e => e.ErrorDetails)
                .IsUnicode(false);

            modelBuilder.Entity<ServerTestRun>()
                .HasMany(e => e.StepResults)
                .WithOne(e => e.TestRun)
                .IsRequired()
                .HasForeignKey(e => e.TestRunId)
                .OnDelete(DeleteBehavior.Cascade);

            modelBuilder.Entity<ServerUser>()
                .Property(e => e.Name)
                .IsUnicode(false);

            modelBuilder.Entity<ServerUser>()
                .HasIndex(e => e.Name)
                .IsUnique();

            modelBuilder.Entity<ServerUser>()
                .Property(e => e.Password)
                .IsUnicode(false);

            modelBuilder.Entity<Scrap>()
                .Property(e => e.Barcode)
                .IsRequired();
            }
        }
    }
