/*
 * Collects route specifications through chained SplitFunction calls. Callers get the list itself,
 * not a copy, through RouteSpecifications.
 */
namespace PatchRouting
{
    using System.Collections.Generic;

    using PRIRORA.IONet;

    /// <summary>
    /// Routes setting.
    /// </summary>
    internal class DriveSettingsPaneEditor
    {
        private readonly List<DatabaseAttributePaneEditor> routeSpecifications;

        public DriveSettingsPaneEditor()
        {
            this.routeSpecifications = new List<DatabaseAttributePaneEditor>();
        }

        /// <summary>
        /// Returns this so calls can be chained; the route constructor asserts that at least one of
        /// the two addresses is not default.
        /// </summary>
        public DriveSettingsPaneEditor SplitFunction(Address sourceAddress, Address destAddress)
        {
            RouteSpecifications.Add(new DatabaseAttributePaneEditor(sourceAddress, destAddress));

            return this;
        }

        public List<DatabaseAttributePaneEditor> RouteSpecifications => this.routeSpecifications;
    }
}
