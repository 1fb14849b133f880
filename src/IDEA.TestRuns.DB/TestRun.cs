/*
 * Maps a test run to the test_run table. Its columns hold the tester and script ids, nest, pass
 * flag, timing, serial code and error text. Navigation properties link the tester, script, panel
 * execution, step results and panel portions. It implements ITETestRun by exposing its step list
 * through that interface, and also implements IKeyData.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IDEA.CommonModels.Interfaces;

namespace IDEA.TestRuns.DB
{
    [Table("test_run")]
    public partial class ServerTestRun : ITETestRun, IKeyData
    {
        /// <summary>
        /// Number of decimal places kept when the constructor rounds DurationInSeconds.
        /// </summary>
        private const int _durationDigitsToRound = 4;

        #region Columns

        public int Id { get; set; }

        [Column("Tester_Id")]
        public int TesterId { get; set; }

        [Column("Script_Id")]
        public int ScriptId { get; set; }

        public int Nest { get; set; }

        [StringLength(36)]
        public string PanelExecutionId { get; set; }

        /// <summary>
        /// Nullable, so a run may have no unit index or virtual nest index.
        /// </summary>
        public int? UnitIndex { get; set; }

        public int? VirtualNestIndex { get; set; }

        [Column("Result")]
        public bool Passed{ get; set; }

        [Column("Test_start", TypeName = "datetime")]
        public DateTime StartTime{ get; set; }

        [Column("Duration")]        
        public double DurationInSeconds { get; set; }

        [Column("Test_end", TypeName = "datetime")]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// Held in the Barcode column; the copying constructor stores null instead of a blank
        /// value.
        /// </summary>
        [StringLength(300)]
        [Column("Barcode")]
        public string SerialCode{ get; set; }

        [StringLength(1000)]
        [Column("Error_text")]
        public string ErrorDetails{ get; set; }

        #endregion


        #region Relations

        public virtual Tester Tester { get; set; }
        public virtual ServerScript Script { get; set; }

        public virtual ServerPanelExecution PanelExecution { get; set; }

        /// <summary>
        /// Both constructors set this to an empty list.
        /// </summary>
        public virtual List<ServerStepResult> StepResults { get; set; }

        /// <summary>
        /// Initialized inline, so it is non-null whichever constructor runs.
        /// </summary>
        public virtual ICollection<ServerPanelPortion> Portions { get; set; } = new List<ServerPanelPortion>();

        #endregion


        #region Extra Fields

        /// <summary>
        /// Explicit implementation, so ITETestRun callers see the same list as
        /// IEnumerable&lt;ITEStepResult&gt;; it is not mapped to a column.
        /// </summary>
        [NotMapped]
        IEnumerable<ITEStepResult> ITETestRun.StepResults => StepResults;

        /// <summary>
        /// Null when Script is not set.
        /// </summary>
        [NotMapped]
        public string ScriptName => Script?.Name;

        #endregion
    }
}
