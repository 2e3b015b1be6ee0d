/*
 * Holds a path pool's name and the names of the path types that belong to it. Setting Name raises
 * a property change every time, even when the value is the same. The constructor that takes a name
 * copies the supplied type names into a new list, while the constructor that takes a
 * BackingDataPathPoolViewModel reuses that instance's name and its very list.
 */
using PRIRORA.ConfigImportExport;
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;
using PRIRORA.ConfigImportExport;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.ConsoleConfig
{
    using static ConsoleConfigurationUtils;

    public class PathPoolBaseViewModel : ContainerViewModel
    {

        PathPoolName poolName;

        public readonly List<PathTypeName> BelongingPathTypesByName;
        protected PathPoolBaseViewModel(PathPoolName name, IEnumerable<PathTypeName> belongingPathTypesByName)
        {
            this.Name = name;
            this.BelongingPathTypesByName = new List<PathTypeName>(belongingPathTypesByName);
        }
        protected PathPoolBaseViewModel(BackingDataPathPoolViewModel backingDataProcessingTypeViewModel)
        {
            this.Name = backingDataProcessingTypeViewModel.Name;
            // The list is shared with the backing view model, so changes to its contents show up
            // in both.
            BelongingPathTypesByName = backingDataProcessingTypeViewModel.BelongingPathTypesByName;
        }

        #region Port Pool Type
        public PathPoolName Name
        {
            get { return poolName; }
            set
            {
                this.poolName = value;
                this.OnPropertyChanged("Name");
            }
        }
        #endregion
    }
}
