/*
 * Abstract base for console commands: a subclass supplies a command name and a type, and the built
 * command prints that type's public static properties as a table sorted by name.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;

namespace PRIRORA.Diagnostics.Reflection {
    public abstract class ShowPublicStaticPropertiesCommand {
        private readonly string _commandName;
        private readonly System.Type _staticType;

        protected ShowPublicStaticPropertiesCommand(string commandName, System.Type staticType) {
            _commandName = commandName;
            _staticType = staticType;
        }

        public CmdBase Cmd
            => new Cmd(_commandName, $"Displays the public properties of {_staticType}",
                PublicProperties);

        /// <summary>
        /// Reflection runs again on every enumeration, so each run of the command shows the values
        /// current at that moment.
        /// </summary>
        private IEnumerable<PropertyNameValuePair> SortedProperties
            => ReflectionHelpers.GetValuesOfPublicStaticProperties(_staticType)
                .OrderBy(p => p.Name);

        private void PublicProperties() {
            System.Console.WriteLine(
                ReflectionHelpers.TabulatePropertyValues(SortedProperties));
        }
    }
    }
