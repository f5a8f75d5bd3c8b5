#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using System;

   /// <summary>
   /// Marker attribute: a property that carries it may still be changed on a system object by a
   /// non-system account; the system-object check skips its changes.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
   public sealed class IgnoreSystemObjectValidationAttribute : Attribute
   { }
}
