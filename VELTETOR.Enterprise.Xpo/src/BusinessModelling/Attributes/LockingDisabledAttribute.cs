/*
 * Empty marker attribute for properties: it holds no data, so only its presence on a property
 * matters.
 */
#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using DevExpress.Xpo.Metadata;
   using System;

   [AttributeUsage(AttributeTargets.Property, Inherited = true, AllowMultiple = true)]
   public sealed class LockingDisabledAttribute : Attribute
   { }
}
