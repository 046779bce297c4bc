// ReSharper disable AnnotationRedundanceInHierarchy
#pragma warning disable 0169
#pragma warning disable 1591

using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.Design;

namespace RPGSuiteCloud.Properties
{
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Refers to Itself before it is declared, which C# allows for enum members, so Default equals
    /// 1.
    /// </summary>
    Default = Itself,
    Itself = 1,
    Members = 2,
    WithMembers = Itself | Members
  }

  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Default is 7, the three lowest flags combined; InstantiatedNoFixedConstructorSignature (8)
    /// is left out of it.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    Access = 1,
    Assign = 2,
    InstantiatedWithFixedConstructorSignature = 4,
    InstantiatedNoFixedConstructorSignature = 8,
  }
}
