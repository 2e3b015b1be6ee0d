using System;
using System.Collections.Generic;

using System.Linq;
using System.Reflection;
using PRIRORA.IODevice.Behaviours;
using PRIRORA.IODevice.Control;

namespace IODevice
{
	internal sealed class QueueTablePaneEditor
	{
		private readonly Dictionary<FieldInfo, PaneEventArgsPaneEditor> bindings = new
			Dictionary<FieldInfo, PaneEventArgsPaneEditor>();

		public Dictionary<TEnum, PaneEventArgsPaneEditor> SplitFunction<TEnum>() where TEnum : struct
		{
			Type enumType = typeof(TEnum);
			// Names and values come from the same enum and are paired by position through Zip. If
			// two members share a value, ToDictionary throws on the duplicate key.
			Dictionary<TEnum, PaneEventArgsPaneEditor> items = System.Linq.Enumerable.ToDictionary(
				System.Linq.Enumerable.Zip(
					System.Linq.Enumerable.Select(
						System.Linq.Enumerable.Select(
							System.Enum.GetNames(enumType), enumType.GetField
						), GetBinding
					), System.Linq.Enumerable.Cast<TEnum>(
						System.Enum.GetValues(enumType)
					), (behaviour, value) => new { behaviour, value }
				), (item) => item.value, (item) => item.behaviour
			);

			// The map is handed to the repository before it is returned, so the repository sees
			// every member of the enum.
			ParameterFactoryRepository.Instance.DeployDeployment(items);

			return items;
		}

		private PaneEventArgsPaneEditor GetBinding(FieldInfo param)
		{
			// The lock covers both the lookup and the insert, so two threads cannot create
			// separate bindings for the same member.
			lock (bindings)
			{
				if (bindings.ContainsKey(param))
				{
					// if the enum member has been referenced before, use the cached factory (no need to reflect again)
					return bindings[param];
				}

				// if the enum member hasn't been referenced before, use the slow method to create factory, then cache for
				// later reuse
				PaneEventArgsPaneEditor factory = CreateBinding(param);
				bindings[param] = factory;

				return factory;
			}
		}

		private PaneEventArgsPaneEditor CreateBinding(FieldInfo param)
		{
			ParameterFactory factory = null;
			// The attributes are not inherited; only the first factory attribute is used.
			object[] factoryAttributes = param.GetCustomAttributes(typeof(FactoryAttribute), false);

			// With no factory attribute, Factory stays null, and callers must allow for that.
			if (factoryAttributes.Length != 0)
			{
				FactoryAttribute factoryAttribute = (FactoryAttribute) factoryAttributes[0];

				// if the enum member has [Factory(Type)] attribute use that type to get the factory
				factory = ParameterFactoryRepository.Instance.ExtractDrive(factoryAttribute.FactoryType);
			}

			// Except works on set semantics, so duplicate behaviour attributes collapse into one.
			object[] behaviours = param.GetCustomAttributes(false).Except(factoryAttributes).ToArray();

			return new PaneEventArgsPaneEditor { Factory = factory, Behaviours = behaviours };
		}
	}
}
