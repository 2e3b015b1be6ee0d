using System;

namespace PRIRORA.DanteStageBox.Annotations
{
    /// <summary>
    /// Target element of implicit assignment or use in code
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        /// <summary>
        /// Default behaviour, don't use
        /// </summary>
        Default = Itself,

        /// <summary>
        /// Indicates implicit assignment or use of the annotated entity
        /// </summary>
        Itself = 1,

        /// <summary>
        /// Indicates implicit assignment or use of members of the annotated entity
        /// </summary>
        Members = 2,

        /// <summary>
        /// Indicates implicit assignment or use of the annotated entity and all of its members
        /// </summary>
        WithMembers = Itself | Members
    }

    /// <summary>
    /// Specify what is considered to be used implicitly when elements (fields, methods, properties, events, types) are referenced.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        /// <summary>
        /// Default behaviour, don't use
        /// </summary>
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

        /// <summary>
        /// Only 'access' use
        /// </summary>
        Access = 1,

        /// <summary>
        /// Only 'assign' use
        /// </summary>
        Assign = 2,

        /// <summary>
        /// Only 'instantiated' use with fixed constructor signature (i.e. parameterless constructor)
        /// </summary>
        InstantiatedWithFixedConstructorSignature = 4,

        /// <summary>
        /// Only 'instantiated' use regardless of constructor signature
        /// </summary>
        InstantiatedNoFixedConstructorSignature = 8
    }
}
