using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IDEA.TestRuns.DB
    {
    /// <summary>
    /// Elements of <see cref="ServerTestRun.Portions"/> that track a portion of the panel
    /// tested within a <see cref="ServerTestRun"/>. Each portion is unique per
    /// <see cref="TestRunId"/> and <see cref="Portion"/>.
    /// </summary>
    [Table("panel_portion")]
    public class ServerPanelPortion
        {
        /// <summary>
        /// The primary key of the panel portion.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// The PK of the <see cref="ServerTestRun"/> to which it belongs
        /// </summary>
        public int TestRunId { get; set; }

        /// <summary>
        /// Nest index inside the panel.
        /// </summary>
        public int Nest { get; set; }

        /// <summary>
        /// Identifier of the portion within the test run.
        /// </summary>
        [Required]
        [StringLength(100)]
        public string Portion { get; set; }

        /// <summary>
        /// Name of the script executed on this portion.
        /// </summary>
        [Required]
        [StringLength(300)]
        public string ScriptName { get; set; }

        /// <summary>
        /// The PK of the <see cref="Tester"/> that executed this portion.
        /// </summary>
        public int TesterId { get; set; }

        /// <summary>
        /// Tester associated to this executed piece
        /// </summary>
        public virtual Tester Tester { get; set; }

        /// <summary>
        /// Test run associated to this executed piece
        /// </summary>
        public virtual ServerTestRun TestRun { get; set; }

        }
    }
