/*
 * Class attribute holding a required path string, which is checked once when the attribute is
 * constructed.
 */
#nullable enable
namespace VELTETOR.Enterprise.BusinessModelling.Attributes
{
   using VELTETOR.Utils;
   using System;

   [AttributeUsage(AttributeTargets.Class)]
   public sealed class PathToCustomPropertySchemaGuidAttribute : Attribute
   {
      public string Path { get; }

      public PathToCustomPropertySchemaGuidAttribute(string path)
      {
         // Null, empty or whitespace-only paths throw here. Path has no setter, so it is never
         // blank.
         ElrivioArgumentException.ThrowIfNullOrWhiteSpace(path);

         Path = path;
      }
   }
}
