namespace VELTETOR.Enterprise.Xpo
{
   using DevExpress.Xpo;
   using DevExpress.Xpo.Metadata;
   using System.Collections;
   using System.Collections.Generic;

   /// <summary>
   /// Collection for reverse reference properties. After a reload it takes the objects present in memory
   /// for the <see cref="Session"/> provided whose reference points to the owner.
   /// Derived from <see cref="XPCollection{T}"/>.
   /// </summary>
   public class ElrivioXPCollection<T> : XPCollection<T>
   {
      private readonly ElrivioMemberInfo _refProperty;
      private readonly IElrivioSession _session;
      private readonly object _theOwner;
      private bool _relaodRequested;

      #region ElrivioXPCollection
      /// <summary>
      /// Initializes a new instance of the <see cref="ElrivioXPCollection{T}"/> class with <see cref="Session"/>,
      /// owner object and a property that references the owner.
      /// </summary>
      /// <param name="session">A <see cref="Session"/> instance for the collection to be created within.</param>
      /// <param name="theOwner">The 'detail' object.</param>
      /// <param name="refProperty">A reference to the owner property (a class member or a property name).</param>
      public ElrivioXPCollection(Session session, object theOwner, XPMemberInfo refProperty)
                        : base(session, theOwner, refProperty)
      {
         _refProperty = refProperty.ToElrivioMemberInfo(true);
         _session = session.ToElrivioSession();
         _theOwner = theOwner;
      }
      #endregion ElrivioXPCollection
      #region Public Overrides
      /// <summary>
      /// Loads objects into the current collection instance.
      /// </summary>
      public override void Load()
      {
         LoadCore();
         _relaodRequested = false;
      }
      #endregion Public Overrides
      #region Private Methods
      private void LoadCore()
      {
         var query = BeginLoad();

         if (query != null)
         {
            var objects = GetObjectsCore(query);
            // Substitution only happens after an explicit Reload. It requires a list property
            // whose associated member is a single ElrivioBaseObject reference, and a non-null owner.
            // Otherwise the database result is kept.
            if (_relaodRequested && _refProperty.IsList && _refProperty.AssociatedMemberInfo is { IsList: false } associatedMemberInfo && associatedMemberInfo.MemberTypeInfo?.IsElrivioBaseObject == true && _theOwner != null)
            {
               // Sized with 10 spare slots above the database count as a capacity hint only.
               var objectsInMemory = new List<object>(objects.Count + 10);
               foreach (var objectInMemory in _session.FindObjectsInMemory(_refProperty.ListElementType))
               {
                  // The in-memory reference is compared to the owner by identity, so a different
                  // instance of the same record does not match.
                  if (ReferenceEquals(associatedMemberInfo.GetValue(objectInMemory), _theOwner))
                  {
                     objectsInMemory.Add(objectInMemory);
                  }
               }
               // Replaces the database result completely, so objects that are in the database but
               // not loaded in this session are dropped.
               objects = objectsInMemory;
            }
            EndLoad(objects);
         }
      }

      private ICollection GetObjectsCore(ObjectsQuery query)
      {
         // A single query is passed, so only the first result set is used.
         return base.Session.GetObjects(query)[0];
      }
      #endregion Private Methods
      #region Public Methods

      public override void Reload()
      {
         base.Reload();
         // The flag is set after base.Reload, so the next Load uses in-memory objects; Load clears
         // it afterwards.
         _relaodRequested = true;
      }
      #endregion Public Methods
   }
}
