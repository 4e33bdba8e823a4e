namespace PelneVan.Applications.Pxrite.Model {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using PelneVan.Operations;

    /// <summary>Represents an operation for set of transformable entities.</summary>
    /// <typeparam name="T">Type of transformable entity.</typeparam>
    public class EntityOperation<T> : MacroOperation where T : class {
        /// <summary>
        /// Taken as a snapshot by ToArray, so later changes to the caller's collection do not alter
        /// the targets.
        /// </summary>
        private readonly T[] targets;
        private readonly string code;

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityOperation{T}" /> class.
        /// </summary>
        /// <param name="targets">The targets.</param>
        /// <param name="code">The code.</param>
        /// <exception cref="System.ArgumentNullException">targets</exception>
        public EntityOperation(IEnumerable<T> targets, string code) {
            if (targets == null) {
                throw new ArgumentNullException("targets");
            }

            this.targets = targets.ToArray();
            // May be null. IsSame then matches only a null code.
            this.code = code;
        }

        /// <summary>
        /// Gets the target.
        /// </summary>
        /// <value>
        /// The target.
        /// </value>
        public IEnumerable<T> Targets {
            get { return this.targets; }
        }

        /// <summary>
        /// Gets the code.
        /// </summary>
        /// <value>
        /// The code.
        /// </value>
        public string Code {
            get { return this.code; }
        }

        /// <summary>
        /// Determines whether the specified value is same.
        /// </summary>
        /// <param name="targets">The target.</param>
        /// <param name="code">The code.</param>
        /// <returns><value>true</value> if operation has same specified value; otherwise <value>false</value>.</returns>
        public bool IsSame(IEnumerable<T> targets, string code) {
            if (targets == null) {
                // Null always gives false, even against an empty target set.
                return false;
            }

            // Order matters: the same elements in another order are not the same. Elements use
            // default equality, and the code is compared ordinally.
            return ((targets.SequenceEqual<T>(this.targets) && string.Equals(code, this.code, StringComparison.Ordinal)));
        }
    }
}
