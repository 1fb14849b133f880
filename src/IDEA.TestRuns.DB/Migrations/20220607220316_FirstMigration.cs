/*
 * Builds the MySQL schema that stores test runs and their per-step results, and records the EF
 * Core model that schema corresponds to. Up sends one raw SQL script that creates the
 * `test-exec-results` schema and nine InnoDB tables, each with the latin1 character set and a
 * case-insensitive collation. Down sends nothing. BuildTargetModel describes the same tables as
 * entities named by type-name strings, with their column renames, indexes, foreign-key
 * relationships and delete behaviors. Only the script shapes the database when Up runs; the model
 * is descriptive metadata kept beside it.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace IDEA.TestRuns.DB.Migrations
{
    /// <inheritdoc />
    [DbContext(typeof(TestRunDbContext))]
    [Migration("20220607220316_FirstMigration")]
    public class FirstMigration : Migration
    {
        /// <summary>
        /// Applies the migration by running one SQL batch instead of EF Core's table operations, so
        /// every table, index and constraint comes from the script alone. The script sets the
        /// cascades a maintainer most needs to know. Deleting a script row deletes its step and
        /// test_run rows, and each of those deletes its step_result rows. Deleting a tester deletes
        /// its test runs. Deleting a method or state row only sets Method_Id or State_Id to NULL on
        /// the steps that used it.
        /// </summary>
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // The script first saves the unique-check, foreign-key-check and SQL-mode settings,
            // then turns both checks off and sets a strict mode; it restores all three from the
            // saved session variables at the end. With foreign-key checks off, step_result can be
            // created before test_run and step, the tables it references. USE makes every later
            // unqualified table name land in the new schema. CREATE TABLE IF NOT EXISTS leaves an
            // existing table exactly as it is. Passing false keeps the batch inside the
            // migration's transaction.
            migrationBuilder.Sql(@"SET @OLD_UNIQUE_CHECKS=@@UNIQUE_CHECKS, UNIQUE_CHECKS=0;
                                   SET @OLD_FOREIGN_KEY_CHECKS=@@FOREIGN_KEY_CHECKS, FOREIGN_KEY_CHECKS=0;
                                   SET @OLD_SQL_MODE=@@SQL_MODE, SQL_MODE='ONLY_FULL_GROUP_BY,STRICT_TRANS_TABLES,NO_ZERO_IN_DATE,NO_ZERO_DATE,ERROR_FOR_DIVISION_BY_ZERO,NO_ENGINE_SUBSTITUTION';
                                   
                                   CREATE SCHEMA IF NOT EXISTS `test-exec-results` DEFAULT CHARACTER SET latin1 COLLATE latin1_general_ci ;

                                   ALTER SCHEMA DEFAULT COLLATE latin1_general_ci;
                                  
                                   USE `test-exec-results`;

                                   CREATE TABLE IF NOT EXISTS `scrap` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Start_time` DATETIME NOT NULL,
                                     `Barcode` VARCHAR(300) NOT NULL,
                                     PRIMARY KEY (`Id`),
                                   UNIQUE INDEX `Barcode_UNIQUE` (`Barcode` ASC))
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `script` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Name` VARCHAR(300) NOT NULL,
                                     PRIMARY KEY (`Id`),
                                     UNIQUE INDEX `Name_UNIQUE` (`Name` ASC))
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `step_result` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Test_run_id` INT(11) NOT NULL COMMENT 'Parent test run',
                                     `Step_Id` INT(11) NOT NULL,
                                     `Parent_Id` INT(11) NULL DEFAULT NULL,
                                     `Position` INT(11) NOT NULL,
                                     `Start_time` DATETIME NOT NULL,
                                     `Duration` DOUBLE NOT NULL COMMENT 'Duration in seconds',
                                     `Attempts` INT(11) NOT NULL DEFAULT '1' COMMENT 'Number of attempts used for step execution',
                                     `Result` TINYINT(1) NOT NULL COMMENT 'Step result where True is Passed and False is Failed',
                                     `Details` VARCHAR(1000) NULL DEFAULT NULL COMMENT 'Any additional details to be logged for the step run',
                                     `Fail_type` TINYINT(1) UNSIGNED NULL DEFAULT NULL,
                                     `Timeout_condition` TINYINT(1) UNSIGNED NOT NULL DEFAULT 255,
                                     `Max_attempts_condition` TINYINT(1) UNSIGNED NOT NULL DEFAULT 255,
                                     PRIMARY KEY (`Id`),
                                     INDEX `fk_step_result_test_run1_idx` (`Test_run_id` ASC),
                                     INDEX `fk_step_result_step_result1_idx` (`Parent_Id` ASC),
                                     INDEX `fk_step_result_step1_idx` (`Step_Id` ASC),
                                     INDEX `sr_test_run_step_idx` (`Test_run_id`, `step_id`),
                                     CONSTRAINT `fk_step_result_step_result1`
                                       FOREIGN KEY (`Parent_Id`)
                                       REFERENCES `step_result` (`Id`)
                                       ON DELETE CASCADE
                                       ON UPDATE NO ACTION,
                                     CONSTRAINT `fk_step_result_test_run1`
                                       FOREIGN KEY (`Test_run_id`)
                                       REFERENCES `test_run` (`Id`)
                                       ON DELETE CASCADE
                                       ON UPDATE NO ACTION,
                                     CONSTRAINT `fk_step_result_step1`
                                       FOREIGN KEY (`Step_Id`)
                                       REFERENCES `step` (`Id`)
                                       ON DELETE CASCADE
                                       ON UPDATE NO ACTION)
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `test_run` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Tester_Id` INT(11) NOT NULL,
                                     `Script_Id` INT(11) NOT NULL,
                                     `Test_start` DATETIME NOT NULL,
                                     `Result` TINYINT(1) NOT NULL COMMENT 'Result where True is Passed and False is Failed',
                                     `Nest` INT(11) NOT NULL DEFAULT '0',
                                     `Test_end` DATETIME NOT NULL,
                                     `Duration` DOUBLE NOT NULL,
                                     `Barcode` VARCHAR(300) NULL DEFAULT NULL,
                                     `Error_text` VARCHAR(1000) NULL DEFAULT NULL,
                                     PRIMARY KEY (`Id`),
                                     INDEX `fk_test_run_machine2_idx` (`Tester_Id` ASC),
                                     INDEX `fk_test_run_script1_idx` (`Script_Id` ASC),
                                     CONSTRAINT `fk_test_run_machine2`
                                       FOREIGN KEY (`Tester_Id`)
                                       REFERENCES `tester` (`Id`)
                                       ON DELETE CASCADE
                                       ON UPDATE NO ACTION,
                                     CONSTRAINT `fk_test_run_script1`
                                       FOREIGN KEY (`Script_Id`)
                                       REFERENCES `script` (`Id`)
                                       ON DELETE CASCADE
                                       ON UPDATE NO ACTION)
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `tester` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Name` VARCHAR(100) NOT NULL,
                                     `Serial_no` VARCHAR(50) NOT NULL,
                                     `Prod_line` VARCHAR(20) NOT NULL,
                                     PRIMARY KEY (`Id`),
                                     UNIQUE INDEX `Serial_No_UNIQUE` (`Serial_no` ASC))
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `user` (
                                     `id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `name` VARCHAR(64) NOT NULL,
                                     `access_level` INT(1) NOT NULL,
                                     `password` VARCHAR(300) NOT NULL,
                                     PRIMARY KEY (`id`),
                                     UNIQUE INDEX `name_UNIQUE` (`name` ASC))
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `method` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Name` VARCHAR(300) NOT NULL,
                                     PRIMARY KEY (`Id`),
                                     UNIQUE INDEX `Name_UNIQUE` (`Name` ASC))
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `state` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Name` VARCHAR(100) NOT NULL,
                                     PRIMARY KEY (`Id`),
                                     UNIQUE INDEX `Name_UNIQUE` (`Name` ASC))
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   CREATE TABLE IF NOT EXISTS `step` (
                                     `Id` INT(11) NOT NULL AUTO_INCREMENT,
                                     `Name` VARCHAR(300) NOT NULL,
                                     `Script_Id` INT(11) NOT NULL,
                                     `Method_Id` INT(11) NULL DEFAULT NULL,
                                     `State_Id` INT(11) NULL DEFAULT NULL,
                                     PRIMARY KEY (`Id`),
                                     INDEX `fk_step_method1_idx` (`Method_Id` ASC),
                                     INDEX `fk_step_state1_idx` (`State_Id` ASC),
                                     INDEX `fk_step_script1_idx` (`Script_Id` ASC),
                                     CONSTRAINT `fk_step_method1`
                                       FOREIGN KEY (`Method_Id`)
                                       REFERENCES `method` (`Id`)
                                       ON DELETE SET NULL
                                       ON UPDATE NO ACTION,
                                     CONSTRAINT `fk_step_state1`
                                       FOREIGN KEY (`State_Id`)
                                       REFERENCES `state` (`Id`)
                                       ON DELETE SET NULL
                                       ON UPDATE NO ACTION,
                                     CONSTRAINT `fk_step_script1`
                                       FOREIGN KEY (`Script_Id`)
                                       REFERENCES `script` (`Id`)
                                       ON DELETE CASCADE
                                       ON UPDATE NO ACTION)
                                   ENGINE = InnoDB
                                   DEFAULT CHARACTER SET = latin1
                                   COLLATE = latin1_general_ci;
                                   
                                   
                                   SET SQL_MODE=@OLD_SQL_MODE;
                                   SET FOREIGN_KEY_CHECKS=@OLD_FOREIGN_KEY_CHECKS;
                                   SET UNIQUE_CHECKS=@OLD_UNIQUE_CHECKS;", false);
        }

        /// <summary>
        /// Reverting this migration issues no statements, so the schema, its tables and their rows
        /// all remain in place.
        /// </summary>
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            
        }

        /// <summary>
        /// Describes the entity model that the database matches after this migration, and is
        /// exposed as the migration's target model. Entities are named by strings rather than CLR
        /// types, so later edits to those classes do not change what is recorded here.
        /// </summary>
        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // 64 is MySQL's identifier length limit; EF Core shortens generated key, index and
            // constraint names to fit it.
            modelBuilder
                .HasAnnotation("Relational:MaxIdentifierLength", 64)
                .HasAnnotation("ProductVersion", "5.0.11");

            // Properties without HasColumnName use their own name as the column name, as Id and
            // Barcode do. StartTime is mapped explicitly to the Start_time column.
            modelBuilder.Entity("IDEA.TestRuns.DB.Scrap", b =>
                {
                    // ValueGeneratedOnAdd lets the database supply Id on insert, which matches the
                    // AUTO_INCREMENT column in the script.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // IsRequired matches the NOT NULL column, so saving a Scrap with a null
                    // Barcode is refused by the database.
                    b.Property<string>("Barcode")
                        .IsRequired()
                        .HasMaxLength(300)
                        .HasColumnType("varchar(300)");

                    // A datetime column stores no time zone, so the DateTime value is written as
                    // given and read back with no zone attached.
                    b.Property<DateTime>("StartTime")
                        .HasColumnType("datetime")
                        .HasColumnName("Start_time");

                    b.HasKey("Id");

                    // ToTable points the entity at the lower-case table name created by the
                    // script.
                    b.ToTable("scrap");
                });

            // The entity type name differs from its table, and ToTable below ties ServerMethod to
            // the method table.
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

                    // The unique index matches Name_UNIQUE in the script, so two methods cannot
                    // share a name. Under the case-insensitive latin1_general_ci collation,
                    // "Probe" and "probe" also collide.
                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("method");
                });

            // Scripts are referenced by both steps and test runs, so a script row is the root of
            // the widest delete cascade further down.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerScript", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // IsUnicode(false) marks the name as non-Unicode text, in line with the latin1
                    // character set the script gives every table.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(300)
                        .IsUnicode(false)
                        .HasColumnType("varchar(300)");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("script");
                });

            // State names are capped at 100 characters, shorter than the 300 allowed for method,
            // script and step names.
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

                    // As with methods, this unique index means each state name, compared without
                    // regard to case, appears at most once.
                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("state");
                });

            // MethodId and StateId are int? because their columns allow NULL and are set to NULL
            // when the referenced row is deleted. ScriptId is a plain int because every step must
            // belong to a script.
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

                    // ScriptId maps to Script_Id. It is required, which is what lets a script
                    // deletion cascade down to its steps.
                    b.Property<int>("ScriptId")
                        .HasColumnType("int")
                        .HasColumnName("Script_Id");

                    b.Property<int?>("StateId")
                        .HasColumnType("int")
                        .HasColumnName("State_Id");

                    b.HasKey("Id");

                    // Each foreign-key column gets its own non-unique index, matching the
                    // fk_step_*_idx indexes in the script.
                    b.HasIndex("MethodId");

                    b.HasIndex("ScriptId");

                    b.HasIndex("StateId");

                    b.ToTable("step");
                });

            // One row per step execution inside a test run. A result may sit under another result
            // through ParentId, so the results of one run can form a tree.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStepResult", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // No default is declared here, while the script's column defaults to 1; that
                    // default applies only to inserts that leave the column out.
                    b.Property<int>("Attempts")
                        .HasColumnType("int");

                    // Details has no IsRequired call, so it may be null, and it holds at most 1000
                    // non-Unicode characters.
                    b.Property<string>("Details")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("varchar(1000)");

                    // DurationInSeconds maps to Duration, which the script documents as seconds; a
                    // step lasting one and a half seconds is stored as 1.5.
                    b.Property<double>("DurationInSeconds")
                        .HasColumnType("double")
                        .HasColumnName("Duration");

                    // FailType is nullable, and as a tinyint unsigned it holds values from 0 to
                    // 255.
                    b.Property<byte?>("FailType")
                        .HasColumnType("tinyint unsigned")
                        .HasColumnName("Fail_type");

                    // The column is NOT NULL with a database default of 255, which applies only
                    // when an insert omits it. The same holds for TimeoutCondition.
                    b.Property<byte>("MaxAttemptsCondition")
                        .HasColumnType("tinyint unsigned")
                        .HasColumnName("Max_attempts_condition");

                    // ParentId is null when the result has no parent result.
                    b.Property<int?>("ParentId")
                        .HasColumnType("int")
                        .HasColumnName("Parent_Id");

                    // Passed maps to the Result column as tinyint(1); true is stored as 1, which
                    // the script documents as Passed, and false as 0.
                    b.Property<bool>("Passed")
                        .HasColumnType("tinyint(1)")
                        .HasColumnName("Result");

                    // Position is a required int with no default in either the script or the
                    // model.
                    b.Property<int>("Position")
                        .HasColumnType("int");

                    b.Property<DateTime>("StartTime")
                        .HasColumnType("datetime")
                        .HasColumnName("Start_time");

                    b.Property<int>("StepId")
                        .HasColumnType("int")
                        .HasColumnName("Step_Id");

                    // TestRunId maps to Test_run_id and ties each result to exactly one test run.
                    b.Property<int>("TestRunId")
                        .HasColumnType("int")
                        .HasColumnName("Test_run_id");

                    b.Property<byte>("TimeoutCondition")
                        .HasColumnType("tinyint unsigned")
                        .HasColumnName("Timeout_condition");

                    b.HasKey("Id");

                    // These indexes mirror the single-column foreign-key indexes of step_result in
                    // the script.
                    b.HasIndex("ParentId");

                    b.HasIndex("StepId");

                    b.HasIndex("TestRunId");

                    b.ToTable("step_result");
                });

            // Several properties have column names unlike their own: StartTime and EndTime map to
            // Test_start and Test_end, Passed to Result, and ErrorDetails to Error_text.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerTestRun", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    // Unlike Scrap, a test run's Barcode is optional and may be null.
                    b.Property<string>("Barcode")
                        .HasMaxLength(300)
                        .IsUnicode(false)
                        .HasColumnType("varchar(300)");

                    b.Property<double>("DurationInSeconds")
                        .HasColumnType("double")
                        .HasColumnName("Duration");

                    // EndTime is required, so a row can only be written with both its start and
                    // end times.
                    b.Property<DateTime>("EndTime")
                        .HasColumnType("datetime")
                        .HasColumnName("Test_end");

                    // ErrorDetails is optional text of up to 1000 characters, stored in
                    // Error_text.
                    b.Property<string>("ErrorDetails")
                        .HasMaxLength(1000)
                        .IsUnicode(false)
                        .HasColumnType("varchar(1000)")
                        .HasColumnName("Error_text");

                    // The script gives Nest a database default of 0, which applies only when an
                    // insert omits the column.
                    b.Property<int>("Nest")
                        .HasColumnType("int");

                    // As with step results, true is stored as 1 and false as 0 in the Result
                    // column.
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

                    b.HasKey("Id");

                    b.HasIndex("ScriptId");

                    b.HasIndex("TesterId");

                    b.ToTable("test_run");
                });

            // The script names this table's columns in lower case.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerUser", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("int");

                    b.Property<int>("AccessLevel")
                        .HasColumnType("int");

                    // Name is required, capped at 64 characters and, through the unique index
                    // below, distinct per user.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasMaxLength(64)
                        .IsUnicode(false)
                        .HasColumnType("varchar(64)");

                    b.Property<string>("Password")
                        .IsRequired()
                        .IsUnicode(false)
                        .HasColumnType("text");

                    b.HasKey("Id");

                    b.HasIndex("Name")
                        .IsUnique();

                    b.ToTable("user");
                });

            // Tester maps SerialNumber to Serial_no and ProductionLine to Prod_line; all three
            // text properties are required.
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

                    b.HasIndex("Name")
                        .IsUnique();

                    // A unique serial number allows only one tester row per serial. A second
                    // insert with the same serial, in any letter case, is refused.
                    b.HasIndex("SerialNumber")
                        .IsUnique();

                    b.ToTable("tester");
                });

            // Relationships are declared in a second pass of Entity blocks for types already
            // described above. This way every HasOne refers to an entity type that is already
            // registered.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStep", b =>
                {
                    // Deleting a method sets MethodId to null on its steps instead of deleting
                    // them. The relationship is optional because MethodId is nullable and
                    // IsRequired is not called.
                    b.HasOne("IDEA.TestRuns.DB.ServerMethod", "Method")
                        .WithMany("Steps")
                        .HasForeignKey("MethodId")
                        .OnDelete(DeleteBehavior.SetNull);

                    // Deleting a script deletes its steps. Through the step-to-result cascade
                    // below, it also deletes every result recorded against those steps.
                    b.HasOne("IDEA.TestRuns.DB.ServerScript", "Script")
                        .WithMany("Steps")
                        .HasForeignKey("ScriptId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // This behaves like the method relationship: deleting a state nulls StateId on
                    // its steps and keeps the steps.
                    b.HasOne("IDEA.TestRuns.DB.ServerState", "State")
                        .WithMany("Steps")
                        .HasForeignKey("StateId")
                        .OnDelete(DeleteBehavior.SetNull);

                    // These calls register the Method, Script and State reference navigations
                    // named in the HasOne calls above.
                    b.Navigation("Method");

                    b.Navigation("Script");

                    b.Navigation("State");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStepResult", b =>
                {
                    // The self-reference lets results nest, and deleting a parent deletes its
                    // children level by level. If result A has child B and B has child C, deleting
                    // A removes B and then C.
                    b.HasOne("IDEA.TestRuns.DB.ServerStepResult", "Parent")
                        .WithMany("Children")
                        .HasForeignKey("ParentId")
                        .OnDelete(DeleteBehavior.Cascade);

                    // A result must point at an existing step, and the result goes away when that
                    // step is deleted.
                    b.HasOne("IDEA.TestRuns.DB.ServerStep", "Step")
                        .WithMany("StepResults")
                        .HasForeignKey("StepId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // A result must belong to a test run, and deleting the run deletes all of its
                    // results, nested ones included.
                    b.HasOne("IDEA.TestRuns.DB.ServerTestRun", "TestRun")
                        .WithMany("StepResults")
                        .HasForeignKey("TestRunId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Parent");

                    b.Navigation("Step");

                    b.Navigation("TestRun");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerTestRun", b =>
                {
                    // Deleting a script also deletes its test runs, and through them their step
                    // results, alongside the script's own steps.
                    b.HasOne("IDEA.TestRuns.DB.ServerScript", "Script")
                        .WithMany("TestRuns")
                        .HasForeignKey("ScriptId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    // Deleting a tester deletes every test run recorded for it, and through them
                    // those runs' step results.
                    b.HasOne("IDEA.TestRuns.DB.Tester", "Tester")
                        .WithMany("TestRuns")
                        .HasForeignKey("TesterId")
                        .OnDelete(DeleteBehavior.Cascade)
                        .IsRequired();

                    b.Navigation("Script");

                    b.Navigation("Tester");
                });

            // Collection navigations on the principal side are the inverse of each HasOne/WithMany
            // pair above. Steps on a method lists the steps whose MethodId points at it.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerMethod", b =>
                {
                    b.Navigation("Steps");
                });

            // A script exposes two collections, its steps and its test runs, because both tables
            // hold a Script_Id that refers to it.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerScript", b =>
                {
                    b.Navigation("Steps");

                    b.Navigation("TestRuns");
                });

            modelBuilder.Entity("IDEA.TestRuns.DB.ServerState", b =>
                {
                    b.Navigation("Steps");
                });

            // StepResults on a step lists every result, across all test runs, whose StepId points
            // at that step.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStep", b =>
                {
                    b.Navigation("StepResults");
                });

            // Children is the inverse of Parent, so a result lists the results nested directly
            // beneath it.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerStepResult", b =>
                {
                    b.Navigation("Children");
                });

            // StepResults on a test run lists every result of that run at all nesting depths,
            // since each carries the run's TestRunId.
            modelBuilder.Entity("IDEA.TestRuns.DB.ServerTestRun", b =>
                {
                    b.Navigation("StepResults");
                });

            // TestRuns on a tester lists the runs whose TesterId points at it.
            modelBuilder.Entity("IDEA.TestRuns.DB.Tester", b =>
                {
                    b.Navigation("TestRuns");
                });
#pragma warning restore 612, 618
        }
    }
}
