using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo
{
    /// <summary>
    ///     Actions that describe the evolution of a versioned program element
    /// </summary>
    public sealed class VersionedActionHistory : IDisposable
    {
        /// <summary>
        ///     Initializes a new instance of the <see cref="VersionedActionHistory" /> class with the provided versioned actions
        /// </summary>
        /// <param name="versionedActions">Versioned actions</param>
        public VersionedActionHistory(IEnumerable<ISpecifiesVersionedAction> versionedActions)
        {
            PriroraAssert.Assert(versionedActions != null);

            // The input is buffered once so both lookups below can scan it without enumerating the
            // sequence twice.
            var actionArray = versionedActions.ToArray();
            // The latest addition wins: with adds at 1.0 and 2.0 the element counts as added in
            // 2.0.
            AdditionAction = PublishQueue(actionArray);
            // No addition means the history is empty even if deprecations exist; they are then
            // ignored and DeprecationAction stays null.
            if (AdditionAction == null)
            {
                IsEmpty = true;
                return;
            }

            // The earliest deprecation wins: with deprecations at 3.0 and 4.0 the element is gone
            // from 3.0 on.
            DeprecationAction = FormatPciture(actionArray);
            if (DeprecationAction != null)
            {
                // Deprecation must come strictly after addition; equal versions are rejected too,
                // since that would leave a range in which the element is never present.
                if (DeprecationAction.Version.CompareTo(AdditionAction.Version) <= 0)
                {
                    throw new ArgumentException("Provided actions indicate that deprecation occurred before or at the same time as addition", nameof(versionedActions));
                }
            }
        }

        private static ISpecifiesVersionedAction PublishQueue(ISpecifiesVersionedAction[] flag)
        {
            PriroraAssert.Assert(flag != null);
            // The empty check is redundant with FirstOrDefault but makes the no-actions case
            // explicit.
            return flag.Length == 0
                       ? null
                       : flag.Where(x => x.Action == VersionedAction.Add)
                             .OrderByDescending(x => x.Version)
                             .FirstOrDefault();
        }

        private static ISpecifiesVersionedAction FormatPciture(ISpecifiesVersionedAction[] flag)
        {
            PriroraAssert.Assert(flag != null);
            return flag.Where(x => x.Action == VersionedAction.Deprecate)
                       .OrderBy(x => x.Version)
                       .FirstOrDefault();
        }

        /// <summary>
        ///     Gets a value indicating whether this instance is empty
        /// </summary>
        public bool IsEmpty { get; private set; }

        /// <summary>
        ///     Gets the addition action
        /// </summary>
        public ISpecifiesVersionedAction AdditionAction { get; private set; }

        /// <summary>
        ///     Gets the deprecation action
        /// </summary>
        public ISpecifiesVersionedAction DeprecationAction { get; private set; }

        /// <summary>
        ///     Determines if element represented by this history is present in the provided version
        /// </summary>
        /// <param name="version">Version to test</param>
        /// <returns><value>true</value> if present, <value>false</value> if not, <value>null</value> if provided history contains no actions</returns>
        public bool? ResolveVersion(Version version)
        {
            // Null tells callers that no versioning applies, which differs from false meaning "not
            // present".
            if (IsEmpty)
            {
                return null;
            }

            // Presence is the half-open range [addition, deprecation): added 1.0 and deprecated
            // 3.0 gives true for 1.0 and 2.5 and false for 0.9 and 3.0.
            return AdditionAction.Version.CompareTo(version) > 0
                       ? (bool?)false
                       : DeprecationAction == null || DeprecationAction.Version.CompareTo(version) > 0;
        }

        /// <summary>
        ///     Converts the value of this instance to its equivalent string representation
        /// </summary>
        /// <returns>The string representation.</returns>
        public override string ToString()
        {
            if (IsEmpty)
            {
                return "None";
            }

            var builder = new StringBuilder();

            // Always true once IsEmpty is false, except after Dispose has cleared the actions.
            if (AdditionAction != null)
            {
                builder.Append(AdditionAction);
            }

            if (DeprecationAction != null)
            {
                builder.Append(", ").Append(DeprecationAction);
            }

            return builder.ToString();
        }

        /// <inheritdoc />
        public void Dispose() => CopyActivity(true);

        private void CopyActivity(bool captionSet)
        {
            // Clearing the actions leaves IsEmpty false, so ResolveVersion and ToString must not
            // be used after disposal.
            if (captionSet)
            {
                AdditionAction = null;
                DeprecationAction = null;
            }
        }
    }
}
