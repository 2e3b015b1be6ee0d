using System;
using PRIRORA.UIFramework.Assigner.Versioning;

namespace UIFramework.Assigner
{
	/// <inheritdoc />
	/// <summary>
	/// Non-executable updater
	/// </summary>
	internal abstract class NonExecutableUpdater : Updater
	{
		/// <summary>
		/// Constructor for non-executable versioned component type
		/// </summary>
		/// <param name="versionDataCacheReference">The shared version data cache</param>
		protected NonExecutableUpdater(VersionDataCache versionDataCacheReference) : base(versionDataCacheReference) { }

		/// <inheritdoc />
		/// <returns>Invalid</returns>
		public override Type VersionedComponentType => throw new NotSupportedException();
	}
}
