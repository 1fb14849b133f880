using IDEA.TestRuns.DB;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using System;

#nullable disable

namespace IDEA.TestRuns.DB.Migrations
{
    [DbContext(typeof(TestRunDbContext))]
    [Migration("20261120225856_PanelResultPersistence")]
    partial class PanelResultPersistence
    {
        /// <inheritdoc />
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder
                .HasAnnotation("ProductVersion", "10.0.1")
                .HasAnnotation("Relational:MaxIdentifierLength", 64);

            modelBuilder.Entity("IDEA.TestRuns.DB.Scrap", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Barcode")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("varchar(300)");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("datetime")
                        .HasColumnName("Start_time");

                    b.HasKey("Id");

                    b.ToTable("scrap", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerMethod", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("varchar(300)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("method", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerPanelExecution", b =>
                {
                    b.Property<string>("ExecutionId")
                        .HasMaxLength(36)
                        .HasColumnType("varchar(36)")
                        .UseCollation("ascii_bin");

                    b.Property<int>("FormatVersion")
                        .HasColumnType("int");

                    b.Property<string>("Payload")
                        .IsRequired()
                        .HasColumnType("longtext");

                    b.Property<int>("UnitCount")
                        .HasColumnType("int");

                    b.HasKey("ExecutionId");

                    b.ToTable("panel_execution", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerPanelPortion", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int>("Nest")
                        .HasColumnType("int");

                    b.Property<string>("Portion")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("varchar(100)")
                        .UseCollation("utf8mb4_bin");

                    b.Property<string>("ScriptName")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("varchar(300)");

                    b.Property<int>("TestRunId")
                        .HasColumnType("int");

                    b.Property<int>("TesterId")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("TesterId");

                    b.HasIndex("TestRunId", "Portion")
                        .IsUnique();

                    b.ToTable("panel_portion", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerScript", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(300)
                        .IsUnicode(false)
                        .HasColumnType("varchar(300)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("script", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerState", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .HasColumnType("varchar(100)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("state", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStep", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int?>("MethodId")
                        .HasColumnType("int")
                        .HasColumnName("Method_Id");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("varchar(300)");

                    b.Property<int>("ScriptId")
                        .HasColumnType("int")
                        .HasColumnName("Script_Id");

                    b.Property<int?>("StateId")
                        .HasColumnType("int")
                        .HasColumnName("State_Id");

                    b.HasKey("Id");

                    b.HasIndex("MethodId");

                    b.HasIndex("ScriptId");

                    b.HasIndex("StateId");

                    b.ToTable("step", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStepResult", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int>("Attempts")
                        .HasColumnType("int");

                    b.Property<string>("Details")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("varchar(1000)");

                    b.Property<double>("DurationInSeconds")
                        .HasColumnType("double")
                        .HasColumnName("Duration");

                    b.Property<byte?>("FailType")
                        .HasColumnType("tinyint unsigned")
                        .HasColumnName("Fail_type");

                    b.Property<byte>("MaxAttemptsCondition")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint unsigned")
                        .HasColumnName("Max_attempts_condition")
                        .HasDefaultValue((byte)255);

                    b.Property<int?>("PanelPortionId")
                        .HasColumnType("int");

                    b.Property<int?>("ParentId")
                        .HasColumnType("int")
                        .HasColumnName("Parent_Id");

                    b.Property<bool>("Passed")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("Result");

                    b.Property<int>("Position")
                        .HasColumnType("int");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("datetime")
                        .HasColumnName("Start_time");

                    b.Property<int>("StepId")
                        .HasColumnType("int")
                        .HasColumnName("Step_Id");

                    b.Property<int>("TestRunId")
                        .HasColumnType("int")
                        .HasColumnName("Test_run_id");

                    b.Property<byte>("TimeoutCondition")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("tinyint unsigned")
                        .HasColumnName("Timeout_condition")
                        .HasDefaultValue((byte)255);

                    b.HasKey("Id");

                    b.HasIndex("PanelPortionId");

                    b.HasIndex("ParentId");

                    b.HasIndex("StepId");

                    b.HasIndex("TestRunId");

                    b.ToTable("step_result", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerTestRun", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("SerialCode")
                        .HasMaxLength(300)
                        .IsUnicode(false)
                        .HasColumnType("varchar(300)")
                        .HasColumnName("Barcode");

                    b.Property<double>("DurationInSeconds")
                        .HasColumnType("double")
                        .HasColumnName("Duration");

                    b.Property<DateTime>("EndTime")
                        .HasColumnType("datetime")
                        .HasColumnName("Test_end");

                    b.Property<string>("ErrorDetails")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("varchar(1000)")
                        .HasColumnName("Error_text");

                    b.Property<int>("Nest")
                        .HasColumnType("int");

                    b.Property<string>("PanelExecutionId")
                        .HasMaxLength(36)
                        .HasColumnType("varchar(36)")
                        .UseCollation("ascii_bin");

                    b.Property<bool>("Passed")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("Result");

                    b.Property<int>("ScriptId")
                        .HasColumnType("int")
                        .HasColumnName("Script_Id");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("datetime")
                        .HasColumnName("Test_start");

                    b.Property<int>("TesterId")
                        .HasColumnType("int")
                        .HasColumnName("Tester_Id");

                    b.Property<int?>("UnitIndex")
                        .HasColumnType("int");

                    b.Property<int?>("VirtualNestIndex")
                        .HasColumnType("int");

                    b.HasKey("Id");

                    b.HasIndex("ScriptId");

                    b.HasIndex("SerialCode");

                    b.HasIndex("TesterId");

                    b.HasIndex("PanelExecutionId", "UnitIndex")
                        .IsUnique();

                    b.HasIndex("PanelExecutionId", "VirtualNestIndex")
                        .IsUnique();

                    b.ToTable("test_run", (string)null, t =>
                        {
                            t.HasCheckConstraint("CK_test_run_panel_identity", "(`PanelExecutionId` IS NULL AND `UnitIndex` IS NULL AND `VirtualNestIndex` IS NULL) OR (`PanelExecutionId` IS NOT NULL AND `UnitIndex` IS NOT NULL AND `VirtualNestIndex` IS NOT NULL AND `VirtualNestIndex` >= 0)");
                        });
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerUser", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int>("AccessLevel")
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(64)
                        .IsUnicode(false)
                        .HasColumnType("varchar(64)");

                    b.Property<string>("Password")
                        .IsRequired()
                        .HasMaxLength(300)
                        .IsUnicode(false)
                        .HasColumnType("varchar(300)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("user", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.Tester", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(100)
                        .IsUnicode(false)
                        .HasColumnType("varchar(100)");

                    b.Property<string>("ProductionLine")
                        .IsRequired()
                        .HasMaxLength(20)
                        .HasColumnType("varchar(20)")
                        .HasColumnName("Prod_line");

                    b.Property<string>("SerialNumber")
                        .IsRequired()
                        .HasMaxLength(50)
                        .HasColumnType("varchar(50)")
                        .HasColumnName("Serial_no");

                    b.HasKey("Id");

                    b.ToTable("tester", (string)null);
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerPanelPortion", b =>
                {
                    b.HasOne("IDEA.TestRuns.DB.ServerTestRun", "TestRun")
                        .WithMany("Portions")
                        .HasForeignKey("TestRunId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("IDEA.TestRuns.DB.Tester", "Tester")
                        .WithMany()
                        .HasForeignKey("TesterId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    b.Navigation("TestRun");

                    b.Navigation("Tester");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStep", b =>
                {
                    b.HasOne("IDEA.TestRuns.DB.ServerMethod", "Method")
                        .WithMany("Steps")
                        .HasForeignKey("MethodId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.HasOne("IDEA.TestRuns.DB.ServerScript", "Script")
                        .WithMany("Steps")
                        .HasForeignKey("ScriptId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("IDEA.TestRuns.DB.ServerState", "State")
                        .WithMany("Steps")
                        .HasForeignKey("StateId")
                        .OnDelete(DeleteBehavior.SetNull);

                    b.Navigation("Method");

                    b.Navigation("Script");

                    b.Navigation("State");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStepResult", b =>
                {
                    b.HasOne("IDEA.TestRuns.DB.ServerPanelPortion", "PanelPortion")
                        .WithMany()
                        .HasForeignKey("PanelPortionId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IDEA.TestRuns.DB.ServerStepResult", "Parent")
                        .WithMany("Children")
                        .HasForeignKey("ParentId")
                        .OnDelete(DeleteBehavior.Cascade);

                    b.HasOne("IDEA.TestRuns.DB.ServerStep", "Step")
                        .WithMany("StepResults")
                        .HasForeignKey("StepId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("IDEA.TestRuns.DB.ServerTestRun", "TestRun")
                        .WithMany("StepResults")
                        .HasForeignKey("TestRunId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PanelPortion");

                    b.Navigation("Parent");

                    b.Navigation("Step");

                    b.Navigation("TestRun");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerTestRun", b =>
                {
                    b.HasOne("IDEA.TestRuns.DB.ServerPanelExecution", "PanelExecution")
                        .WithMany("TestRuns")
                        .HasForeignKey("PanelExecutionId")
                        .OnDelete(DeleteBehavior.Restrict);

                    b.HasOne("IDEA.TestRuns.DB.ServerScript", "Script")
                        .WithMany("TestRuns")
                        .HasForeignKey("ScriptId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.HasOne("IDEA.TestRuns.DB.Tester", "Tester")
                        .WithMany("TestRuns")
                        .HasForeignKey("TesterId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("PanelExecution");

                    b.Navigation("Script");

                    b.Navigation("Tester");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerMethod", b =>
                {
                    b.Navigation("Steps");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerPanelExecution", b =>
                {
                    b.Navigation("TestRuns");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerScript", b =>
                {
                    b.Navigation("Steps");

                    b.Navigation("TestRuns");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerState", b =>
                {
                    b.Navigation("Steps");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStep", b =>
                {
                    b.Navigation("StepResults");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStepResult", b =>
                {
                    b.Navigation("Children");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerTestRun", b =>
                {
                    b.Navigation("Portions");

                    b.Navigation("StepResults");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.Tester", b =>
                {
                    b.Navigation("TestRuns");
                });
#pragma warning restore 612, 618
        }
    }
}
