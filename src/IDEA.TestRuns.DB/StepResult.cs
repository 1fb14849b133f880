/*
 * Maps one row of step_result to an entity that also serves as a bindable tree node. Parent and
 * Children link results into a hierarchy through ParentId, while the unmapped members expose names
 * from the related Step along with UI expansion and selection state. The resolved names read
 * through Step, so it must be loaded before StepName is read.
 */
using System;
using System.Collections.Generic;

using System.Text.Json.Serialization;

using IDEA.MVVM;
using IDEA.CommonModels.Interfaces;
using IDEA.CommonModels.Tests;

using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel.DataAnnotations;

namespace IDEA.TestRuns.DB
{
    [Table("step_result")]
    public partial class ServerStepResult : BindableBase, ITEStepResult, IKeyData
    {
        /// <summary>
        /// Makes the same 1000-character limit that the StringLength attribute on Details applies
        /// available outside the class, since the constant itself is private.
        /// </summary>
        public static readonly int DetailsMaxLength = _detailsMaxLength;
        private const int _detailsMaxLength = 1000;
        private const int _durationDigitsToRound = 4;

        private bool _isExpanded;
        private bool _isSelected;



        #region Columns

        public int Id { get; set; }

        [Column("Test_run_id")]
        public int TestRunId { get; set; }

        public int? PanelPortionId { get; set; }

        [Column("Step_Id")]
        public int StepId { get; set; }

        [Required]
        public int Position { get; set; }

        [Column("Parent_Id")]
        public int? ParentId { get; set; }
            
        [Column("Result")]
        public bool Passed{ get; set; }

        [Column("Fail_type")]
        public StepFailType? FailType { get; set; }

        [Required]
        public int Attempts { get; set; }

        [Column("Start_time", TypeName = "datetime")]
        public DateTime StartTime { get; set; }

        [Column("Duration")]
        public double DurationInSeconds { get; set; }

        [StringLength(_detailsMaxLength)]
        public string Details { get; set; }

        [Column("Timeout_condition")]
        public StepTimeoutState TimeoutCondition { get; set; }

        [Column("Max_attempts_condition")]
        public StepMaxAttemptsState MaxAttemptsCondition { get; set; }

        #endregion


        #region Relations

        public virtual ServerTestRun TestRun{ get; set; }
        public virtual ServerPanelPortion PanelPortion { get; set; }
        public virtual ServerStepResult Parent { get; set; }
        public virtual ServerStep Step { get; set; }
        public virtual ICollection<ServerStepResult> Children { get; set; }

        #endregion


        #region Extra Fields

        [NotMapped]
        public double DurationInMillis => DurationInSeconds * 1000.00;


        [NotMapped]
        ITEStepResult ITEStepResult.Parent => Parent;

        [NotMapped]
        IEnumerable<ITEStepResult> ITEStepResult.Children => Children;

        [NotMapped]
        public string StepName => Step.Name;

        /// <summary>
        /// A step may have no Method or State, which gives null here, whereas StepName reads
        /// Step.Name directly.
        /// </summary>
        [NotMapped]
        public string MethodName => Step.Method?.Name;

        [NotMapped]
        public string StateName => Step.State?.Name;

        /// <summary>
        /// A result with no ParentId is a top-level step.
        /// </summary>
        [NotMapped]
        public bool IsRoot => !ParentId.HasValue;

        [NotMapped]
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                // Expanding a node first expands its parent, whose setter repeats this upward, so
                // every ancestor ends up expanded; collapsing a node leaves its ancestors as they
                // are.
                if (value && Parent != null && !Parent.IsExpanded)
                    Parent.IsExpanded = value;
                SetProperty(ref _isExpanded, value);
            }
        }


        [NotMapped]
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        #endregion
    }
}
