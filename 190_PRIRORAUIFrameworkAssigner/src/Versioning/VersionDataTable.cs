using System.ComponentModel;
using System.Data;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform;
using UIFramework.Assigner;

namespace PRIRORA.UIFramework.Assigner.Versioning
{
    /// <summary>
    ///     Provides a <see cref="VersionDataTable"/> that holds the necessary information to describe
    ///     versionable components.
    /// </summary>
    [DesignerCategory("Code")]
    public class VersionDataTable : ObservableDataTable
    {
        public const string NameColumn = "Name";
        public const string CurrentColumn = "Current";
        public const string RequiredColumn = "Required";
        public const string StatusColumn = "Status";
        public const string UpdateColumn = "Update";
        public const string ButtonLabelColumn = "ButtonLabel";
        public const string ConnectorColumn = "Connector";
        public const string DaisyChainIndexColumn = "DaisyChainIndex";
        public const string CardColumn = "Card";
        public const string ComponentColumn = "Component";
        public const string ComponentTypeColumn = "ComponentType";

        /// <summary>
        ///     Initialize a new instance.
        /// </summary>
        public VersionDataTable()
        {
            Columns.Add(NameColumn,
                        typeof(string));

            Columns.Add(CurrentColumn,
                        typeof(string));

            Columns.Add(RequiredColumn,
                        typeof(string));

            Columns.Add(StatusColumn,
                        typeof(string));

            Columns.Add(UpdateColumn,
                        typeof(bool));

            Columns.Add(ButtonLabelColumn,
                        typeof(string));

            Columns.Add(ConnectorColumn,
                        typeof(int));

            Columns.Add(DaisyChainIndexColumn,
                        typeof(int));

            Columns.Add(CardColumn,
                        typeof(int));

            Columns.Add(ComponentColumn,
                        typeof(string));

            Columns.Add(ComponentTypeColumn,
                        typeof(System.Type));
        }

        /// <summary>
        ///     Add a row to the data table.
        /// </summary>
        /// <typeparam name="TVersionedComponent">
        ///     The type of versioned component.
        /// </typeparam>
        /// <param name="component">
        ///     The versioned component.
        /// </param>
        /// <param name="versionData">
        ///     The version data for this versioned component.
        /// </param>
        /// <param name="updateAllowed">
        ///     Indicates whether updates are permitted if needed.
        /// </param>
        public void AddRow<TVersionedComponent>(TVersionedComponent component,
                                                VersionData versionData,
                                                bool updateAllowed = true)
            where TVersionedComponent : struct
        {
            // Components must be enums, since they are stored as text here and parsed back by name
            // in GetComponent.
            PriroraAssert.Assert(typeof(TVersionedComponent).IsEnum,
                             "Unexpected VersionedComponent type.");

            DataRow row = NewRow();
            row[NameColumn] = versionData.Name;
            row[CurrentColumn] = versionData.CurrentVersion;
            row[RequiredColumn] = versionData.RequiredVersion;
            row[StatusColumn] = versionData.Status;
            // A row offers an update only when one is required and updates are allowed; either
            // false gives false.
            row[UpdateColumn] = versionData.UpdateRequired & updateAllowed;
            row[ButtonLabelColumn] = versionData.ButtonLabel;
            row[ConnectorColumn] = versionData.Connector;
            row[DaisyChainIndexColumn] = versionData.DaisyChainIndex;
            row[CardColumn] = versionData.Card;
            // The enum value is written into a string column, so it is read back as its name.
            row[ComponentColumn] = component;
            // The component type is stored so DoUpdate can choose the updater mapped to this type.
            row[ComponentTypeColumn] = typeof(TVersionedComponent);

            Rows.Add(row);
        }

        internal VersionedComponentSpecifier GetSpecifier(int rowIndex)
        {
            if (rowIndex < 0 || rowIndex >= Rows.Count)
            {
                throw new System.ArgumentOutOfRangeException();
            }

            return new VersionedComponentSpecifier(Rows[rowIndex]);
        }

        /// <summary>
        ///     Get the versioned component for the given specifier.
        /// </summary>
        /// <typeparam name="TVersionedComponent">
        ///     The type of versioned component.
        /// </typeparam>
        /// <param name="specifier">
        ///     The <see cref="VersionedComponentSpecifier"/> that uniquely identifies a VersionedComponent to be updated.
        /// </param>
        /// <returns>
        ///     The versioned component.
        /// </returns>
        public static TVersionedComponent GetComponent<TVersionedComponent>(VersionedComponentSpecifier specifier)
            where TVersionedComponent : struct
        {
            PriroraAssert.Assert(typeof(TVersionedComponent).IsEnum,
                             "Unexpected VersionedComponent type.");

            string text = (string) specifier.Row[ComponentColumn];

            // An empty or null component name cannot map to an enum member and throws
            // InvalidOperationException.
            if (string.IsNullOrEmpty(text))
            {
                throw new System.InvalidOperationException();
            }

            TVersionedComponent updaterType;

            // Parsing is case sensitive; a name not in the enum throws InvalidOperationException.
            if (!System.Enum.TryParse(text,
                                      out updaterType))
            {
                throw new System.InvalidOperationException();
            }

            return updaterType;
        }

        internal static System.Type GetComponentType(VersionedComponentSpecifier specifier)
        {
            return (System.Type) specifier.Row[ComponentTypeColumn];
        }

        /// <summary>
        ///     Gets the specifiers for the given versioned component.
        /// </summary>
        /// <param name="specifier">
        ///     The <see cref="VersionedComponentSpecifier"/> that uniquely identifies a VersionedComponent to be updated.
        /// </param>
        /// <param name="connector">
        ///     Receives the connector of the versioned component.
        /// </param>
        /// <param name="daisyChainIndex">
        ///     Receives the daisy chain index of the versioned component.
        /// </param>
        /// <param name="card">
        ///     Receives the card of the versioned component.
        /// </param>
        /// <returns>
        ///     <see langword="true"/>.
        /// </returns>
        public static bool GetSpecifiers(VersionedComponentSpecifier specifier,
                                         out int connector,
                                         out int daisyChainIndex,
                                         out int card)
        {
            DataRow row = specifier.Row;
            connector = (int) row[ConnectorColumn];
            daisyChainIndex = (int) row[DaisyChainIndexColumn];
            card = (int) row[CardColumn];

            // Always returns true; a wrong column value throws from the cast instead.
            return true;
        }
    }
}
