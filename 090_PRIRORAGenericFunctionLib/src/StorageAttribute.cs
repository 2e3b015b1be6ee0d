/*
 * Names the storage a class should use; Check returns that name when the object's type or a base
 * type carries the attribute, else the given default.
 */
using System;

namespace PRIRORA.GenericFunctionLib;

[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
public sealed class StorageAttribute(string storage) : Attribute
{
	public string Storage { get; } = storage;

	public static string Check(object itemToCheckForAttribution, string defaultStorage)
	{
		object[] attributes = itemToCheckForAttribution.GetType().GetCustomAttributes(typeof(StorageAttribute), inherit: true);
		if (attributes.Length != 1)
			return defaultStorage;

		StorageAttribute attribute = (StorageAttribute)attributes[0];
		return attribute.Storage;
	}
}
