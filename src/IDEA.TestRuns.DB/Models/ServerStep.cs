using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using IDEA.CommonModels.Interfaces;

namespace IDEA.TestRuns.DB
    {
    /// <summary>
    /// Represents a database entity for a test step.
    /// Implements both <see cref="IKeyData"/> and <see cref="INameData"/> interfaces.
    /// </summary>
    [Table("step")]
    public class ServerStep : INameData, IKeyData
        {
        #region Properties

        /// <summary>
        /// Gets or sets the unique identifier for this step.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Gets or sets the name of this step. Cannot be null and must not exceed 300 characters.
        /// </summary>
        [Required]
        [StringLength(300)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ServerMethod"/> identifier referenced by this step.
        /// </summary>
        [Column("Method_Id")]
        public int? MethodId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ServerState"/> identifier referenced by this step.
        /// </summary>
        [Column("State_Id")]
        public int? StateId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ServerScript"/> identifier referenced by this step.
        /// </summary>
        [Column("Script_Id")]
        public int ScriptId { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ServerScript"/> referenced by this step.
        /// May be <c>null</c> if not loaded from the database.
        /// </summary>
        public virtual ServerScript Script { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ServerState"/> referenced by this step.
        /// May be <c>null</c> if not loaded from the database.
        /// </summary>
        public virtual ServerState State { get; set; }

        /// <summary>
        /// Gets or sets the <see cref="ServerMethod"/> referenced by this step.
        /// May be <c>null</c> if not loaded from the database.
        /// </summary>
        public virtual ServerMethod Method { get; set; }

        /// <summary>
        /// Gets or sets the collection of step results associated with this step.
        /// May be <c>null</c> if only step data is loaded from the database.
        /// </summary>
        public virtual ICollection<ServerStepResult> StepResults { get; set; }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerStep"/> class.
        /// </summary>
        public ServerStep()
            {
            StepResults = new HashSet<ServerStepResult>();
            }

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerStep"/> class.
        /// </summary>
        /// <param name="name">The name of the step.</param>
        /// <param name="scriptId">The script identifier referenced by this step.</param>
        /// <param name="methodId">The method identifier referenced by this step.</param>
        /// <param name="stateId">The state identifier referenced by this step.</param>
        /// <param name="index">The unique identifier for this step.</param>
        public ServerStep(string name, int scriptId, int? methodId, int? stateId, int index = -1)
            : this()
            {
            this.Name = name;
            this.ScriptId = scriptId;
            this.MethodId = methodId;
            this.StateId = stateId;
            Id = index;
            }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Determines whether the specified <see cref="ServerStep"/> is equal to this instance.
        /// </summary>
        /// <param name="other">The <see cref="ServerStep"/> to compare with the current instance.</param>
        /// <returns><c>true</c> if the steps are equal; otherwise, <c>false</c>.</returns>
        /// <exception cref="ArgumentNullException">Thrown if <paramref name="other"/> is <c>null</c>.</exception>
        public bool Equals(ServerStep other)
            {
            if (other == null)
                {
                throw new ArgumentNullException(nameof(other));
                }

            if (this.ScriptId.Equals(other.ScriptId))
                {
                if (this.MethodId.Equals(other.MethodId))
                    {
                    if (this.StateId.Equals(other.StateId))
                        {
                        // it's the same step, object or not.
                        return this.Name.Trim().Equals(other.Name.Trim());
                        }
                    }
                }

            return false;
            }

        #endregion Methods
        }
    }
