#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using System;

   /// <summary>
   /// Attribute for Properties of type <see cref="ElrivioBaseObject"/>: When set it specifies that the property
   /// should be validated during the call "OnBeforeCommit".
   /// All <see cref="ElrivioBaseObject"/>'s that have changed are validated. It will also validate properties that have
   /// not changed with this attribute is set. It simply walks the whole hierachy of those object and will validate
   /// the hierachy.
   /// </summary>
   [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
   public sealed class ValidateOnCommitAttribute : Attribute
   { }
}
