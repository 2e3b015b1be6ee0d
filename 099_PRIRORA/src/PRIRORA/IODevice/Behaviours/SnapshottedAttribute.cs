namespace PRIRORA.IODevice.Behaviours
{
    using System;

    /// <summary>
    /// This attribute is used to signify that this control should be snapshotted.
    /// Can be applied to an interface definition.
    /// </summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = false)]
    public class SnapshottedAttribute : Attribute
    {
        /// <summary>
        /// This attribute carries no data, so only its presence has meaning.
        /// </summary>
        public SnapshottedAttribute()
        {
        }
    }
}
