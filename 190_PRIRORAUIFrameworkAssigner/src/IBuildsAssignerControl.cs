namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// Something that can build an assigner control based on a scope
    /// </summary>
    public interface IBuildsAssignerControl
    {
        /// <summary>
        /// Builds the assigner control with the given control name
        /// </summary>
        bool BuildAssignerControl(AssignerScope assignerScope, string controlName);

        /// <summary>
        /// Tears down this control
        /// </summary>
        bool DestroyAssignerControl();
    }
}
