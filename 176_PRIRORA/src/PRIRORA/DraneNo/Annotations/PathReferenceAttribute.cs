// ReSharper disable once CheckNamespace
namespace PRIRORA.DraneNo.Annotations
{
	using System;

	/// <summary>
	/// Marks a value that cannot be null. Only analysis tools read it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Property |
		AttributeTargets.Delegate | AttributeTargets.Field)]
	public sealed class NotNullAttribute : Attribute
	{
	}

	/// <summary>
	/// Marks a parameter or method whose value is a path to a file or folder. The ASP.NET MVC view
	/// markers derive from it. Only analysis tools read it.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method | AttributeTargets.Parameter)]
	public class PathReferenceAttribute : Attribute
	{
	}
}
