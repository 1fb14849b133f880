/*
 * Lets test runs record panel results. It adds a panel_execution table holding one payload per
 * execution and a panel_portion table that ties a test run and a tester to named portions. It then
 * links test_run rows to an execution and step_result rows to a portion. Up creates each
 * referenced table before the foreign keys that point at it, and Down drops those foreign keys
 * before it drops the tables and columns. It also adds a plain lookup index on test_run.Barcode
 * that does not depend on the panel changes.
 */
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace IDEA.TestRuns.DB.Migrations
{
    /// <inheritdoc />
    public partial class PanelResultPersistence : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // Non-unique index, so several runs can share one barcode value.
            migrationBuilder.CreateIndex(
                name: "IX_test_run_Barcode",
                table: "test_run",
                column: "Barcode");

            // The 36-character ascii_bin type matches panel_execution.ExecutionId, which MySQL
            // needs for the foreign key added at the end of Up; comparisons are byte-wise and
            // therefore case-sensitive.
            migrationBuilder.AddColumn<string>(
                name: "PanelExecutionId",
                table: "test_run",
                type: "varchar(36)",
                maxLength: 36,
                nullable: true,
                collation: "ascii_bin");

            // Nullable so existing runs stay valid; the check constraint below decides when this
            // and VirtualNestIndex must be set.
            migrationBuilder.AddColumn<int>(
                name: "UnitIndex",
                table: "test_run",
                type: "int",
                nullable: true);

            migrationBuilder.AddColumn<int>(
                name: "VirtualNestIndex",
                table: "test_run",
                type: "int",
                nullable: true);

            // Nullable link from a step result to its portion; existing rows keep NULL.
            migrationBuilder.AddColumn<int>(
                name: "PanelPortionId",
                table: "step_result",
                type: "int",
                nullable: true);

            // One row per execution, keyed by the same ascii_bin string that
            // test_run.PanelExecutionId refers to; Payload is longtext, so its length has no
            // practical cap.
            migrationBuilder.CreateTable(
                name: "panel_execution",
                columns: table => new
                {
                    ExecutionId = table.Column<string>(type: "varchar(36)", maxLength: 36, nullable: false, collation: "ascii_bin"),
                    FormatVersion = table.Column<int>(type: "int", nullable: false),
                    UnitCount = table.Column<int>(type: "int", nullable: false),
                    Payload = table.Column<string>(type: "longtext", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_panel_execution", x => x.ExecutionId);
                })
                .Annotation("MySQL:Charset", "utf8mb4");

            migrationBuilder.CreateTable(
                name: "panel_portion",
                columns: table => new
                {
                    Id = table.Column<int>(type: "int", nullable: false)
                        .Annotation("MySQL:ValueGenerationStrategy", MySql.EntityFrameworkCore.Metadata.MySQLValueGenerationStrategy.IdentityColumn),
                    TestRunId = table.Column<int>(type: "int", nullable: false),
                    TesterId = table.Column<int>(type: "int", nullable: false),
                    Portion = table.Column<string>(type: "varchar(100)", maxLength: 100, nullable: false, collation: "utf8mb4_bin"),
                    ScriptName = table.Column<string>(type: "varchar(300)", maxLength: 300, nullable: false),
                    Nest = table.Column<int>(type: "int", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_panel_portion", x => x.Id);
                    // Deleting a test_run removes its portions with it, whereas a tester cannot be
                    // deleted while any portion still references it.
                    table.ForeignKey(
                        name: "FK_panel_portion_test_run_TestRunId",
                        column: x => x.TestRunId,
                        principalTable: "test_run",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_panel_portion_tester_TesterId",
                        column: x => x.TesterId,
                        principalTable: "tester",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Restrict);
                })
                .Annotation("MySQL:Charset", "utf8mb4");

            // MySQL unique indexes allow repeated NULLs, so ordinary runs with all panel columns
            // NULL never collide; within one execution each UnitIndex may appear once, e.g. a
            // second run claiming unit 3 of the same execution is rejected.
            migrationBuilder.CreateIndex(
                name: "IX_test_run_PanelExecutionId_UnitIndex",
                table: "test_run",
                columns: new[] { "PanelExecutionId", "UnitIndex" },
                unique: true);

            // Same rule for VirtualNestIndex: one run per nest slot within an execution.
            migrationBuilder.CreateIndex(
                name: "IX_test_run_PanelExecutionId_VirtualNestIndex",
                table: "test_run",
                columns: new[] { "PanelExecutionId", "VirtualNestIndex" },
                unique: true);

            // Either all three panel columns are NULL, or all three are set and VirtualNestIndex
            // is not negative; for example (execution set, UnitIndex 2, VirtualNestIndex -1) and
            // (execution set, UnitIndex NULL, VirtualNestIndex 0) are both rejected, and UnitIndex
            // itself has no lower bound.
            migrationBuilder.AddCheckConstraint(
                name: "CK_test_run_panel_identity",
                table: "test_run",
                sql: "(`PanelExecutionId` IS NULL AND `UnitIndex` IS NULL AND `VirtualNestIndex` IS NULL) OR (`PanelExecutionId` IS NOT NULL AND `UnitIndex` IS NOT NULL AND `VirtualNestIndex` IS NOT NULL AND `VirtualNestIndex` >= 0)");

            migrationBuilder.CreateIndex(
                name: "IX_step_result_PanelPortionId",
                table: "step_result",
                column: "PanelPortionId");

            migrationBuilder.CreateIndex(
                name: "IX_panel_portion_TesterId",
                table: "panel_portion",
                column: "TesterId");

            // Portion names are unique per run under a binary collation, so "A" and "a" count as
            // different portions; because the index leads with TestRunId, it also serves the
            // foreign key to test_run.
            migrationBuilder.CreateIndex(
                name: "IX_panel_portion_TestRunId_Portion",
                table: "panel_portion",
                columns: new[] { "TestRunId", "Portion" },
                unique: true);

            // Restrict means a portion cannot be removed while step results point at it, and this
            // also holds when the removal comes through the cascade from test_run.
            migrationBuilder.AddForeignKey(
                name: "FK_step_result_panel_portion_PanelPortionId",
                table: "step_result",
                column: "PanelPortionId",
                principalTable: "panel_portion",
                principalColumn: "Id",
                onDelete: ReferentialAction.Restrict);

            // Added last because panel_execution must already exist; an execution cannot be
            // deleted while any run references it.
            migrationBuilder.AddForeignKey(
                name: "FK_test_run_panel_execution_PanelExecutionId",
                table: "test_run",
                column: "PanelExecutionId",
                principalTable: "panel_execution",
                principalColumn: "ExecutionId",
                onDelete: ReferentialAction.Restrict);
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropIndex(
                name: "IX_test_run_Barcode",
                table: "test_run");

            // These foreign keys are dropped before the tables they reference, since MySQL refuses
            // to drop panel_portion or panel_execution while they are still referenced.
            migrationBuilder.DropForeignKey(
                name: "FK_step_result_panel_portion_PanelPortionId",
                table: "step_result");

            migrationBuilder.DropForeignKey(
                name: "FK_test_run_panel_execution_PanelExecutionId",
                table: "test_run");

            migrationBuilder.DropTable(
                name: "panel_execution");

            migrationBuilder.DropTable(
                name: "panel_portion");

            migrationBuilder.DropIndex(
                name: "IX_test_run_PanelExecutionId_UnitIndex",
                table: "test_run");

            migrationBuilder.DropIndex(
                name: "IX_test_run_PanelExecutionId_VirtualNestIndex",
                table: "test_run");

            // The constraint reads the three panel columns, so it has to go before those columns
            // are dropped.
            migrationBuilder.DropCheckConstraint(
                name: "CK_test_run_panel_identity",
                table: "test_run");

            migrationBuilder.DropIndex(
                name: "IX_step_result_PanelPortionId",
                table: "step_result");

            migrationBuilder.DropColumn(
                name: "PanelExecutionId",
                table: "test_run");

            migrationBuilder.DropColumn(
                name: "UnitIndex",
                table: "test_run");

            migrationBuilder.DropColumn(
                name: "VirtualNestIndex",
                table: "test_run");

            migrationBuilder.DropColumn(
                name: "PanelPortionId",
                table: "step_result");
        }
    }
}
