/*
 * Groups the objects to localize for one type. It keeps an ElrivioTypeInfo and a dictionary of
 * ObjectToLocalize entries keyed by original id, with lookups that either report absence or create
 * and store a new entry.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo;

namespace VELTETOR.Enterprise.Xpo.Globalization.Data
{
   public class ObjectTypesToLokalize
   {
      /// <summary>
      /// Type to localize
      /// </summary>
      public ElrivioTypeInfo TypeInfo { get; }
      /// <summary>
      /// Ovjects to localize
      /// </summary>
      public Dictionary<string, ObjectToLocalize> ObjectsToLocalize { get; }

      public ObjectTypesToLokalize(ElrivioTypeInfo typeInfo)
      {
         this.TypeInfo = typeInfo;
         // Starts empty; entries come from FindOrCreateObjectToLocalize or from direct use of the
         // public dictionary.
         ObjectsToLocalize = new Dictionary<string, ObjectToLocalize>();
      }

      public bool TryFindObjectToLocalize(string idOriginal, out ObjectToLocalize currentObjectToLocalize)
      {
         return ObjectsToLocalize.TryGetValue(idOriginal, out currentObjectToLocalize);
      }

      public ObjectToLocalize FindObjectToLocalize(string idOriginal)
      {
         if (ObjectsToLocalize.TryGetValue(idOriginal, out var objToLoc))
         {
            return objToLoc;
         }

         return null;
      }

      /// <summary>
      /// Keys use the default ordinal string comparison, so 'A1' and 'a1' make two separate
      /// entries, and a null id makes the dictionary throw.
      /// </summary>
      public ObjectToLocalize FindOrCreateObjectToLocalize(string idOriginal)
      {
         var objToLoc = FindObjectToLocalize(idOriginal);
         if (objToLoc == null)
         {
            objToLoc = new ObjectToLocalize { IdOriginal = idOriginal };
            this.ObjectsToLocalize[idOriginal] = objToLoc;
         }

         return objToLoc;
      }
   }
}
