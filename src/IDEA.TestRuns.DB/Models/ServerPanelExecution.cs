using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace IDEA.TestRuns.DB
    {
    /// <summary>
    /// A panel execution groups a set of test runs (nest portions) that were launched together.
    /// The execution is identified by a UUID.
    /// </summary>
    [Table("panel_execution")]
    public class ServerPanelExecution
        {
        /// <summary>
        /// UUID string identifying this execution.
        /// </summary>
        [Key]
        [StringLength(36)]
        public string ExecutionId { get; set; }

        /// <summary>Format version of the panel execution payload stored in <see cref="Payload"/>.</summary>
        public int FormatVersion { get; set; }

        /// <summary>Number of units of the panel covered by this execution.</summary>
        public int UnitCount { get; set; }

        /// <summary>
        /// Serialized JSON payload describing the execution.
        /// </summary>
        [Required]
        [Column(TypeName = "longtext")]
        public string Payload { get; set; }

        /// <summary>Test runs that belong to this execution.</summary>
        public virtual ICollection<ServerTestRun> TestRuns { get; set; } = new List<ServerTestRun>();
        }
    }
