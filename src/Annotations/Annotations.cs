using System;

namespace OxyPlotDemo.Annotations
{
    /// <summary>
    /// Default is defined in terms of Itself, which is allowed for constants in the same enum, so
    /// Default equals 1.
    /// </summary>
    [Flags]
    public enum ImplicitUseTargetFlags
    {
        Default = Itself,
        Itself = 1,
        // Members of entity marked with attribute are considered used
        Members = 2,
        // Entity marked with attribute and all its members considered used
        WithMembers = Itself | Members
    }

    /// <summary>
    /// These are bit flags, so kinds combine with OR; Default is Access | Assign |
    /// InstantiatedWithFixedConstructorSignature, which is 7.
    /// </summary>
    [Flags]
    public enum ImplicitUseKindFlags
    {
        Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
        // Only entity marked with attribute considered used.
        Access = 1,
        // Indicates implicit assignment to a member
        Assign = 2,
        // Indicates implicit instantiation of a type with fixed constructor signature. That means any unused constructor parameters won't be reported as such.
        InstantiatedWithFixedConstructorSignature = 4,
        // Indicates implicit instantiation of a type.
        InstantiatedNoFixedConstructorSignature = 8
    }
}
