#nullable enable
namespace VELTETOR.Enterprise.Xpo
{
   using VELTETOR.Enterprise.BusinessModelling;
   using VELTETOR.Enterprise.BusinessModelling.Security;
   using VELTETOR.Enterprise.Xpo.Cache;
   using VELTETOR.Utils;
   using VELTETOR.Utils.Metadata;
   using System;
   using System.Collections.Generic;

   /// <summary>
   /// Per-session holder for services, the object cache, custom metadata and unlock state. Disposal
   /// clears every reference, and later service lookups return null.
   /// </summary>
   public class SessionExtender : IDisposable
   {
      #region Private Fields

      /// <summary>
      /// Created on first use, so it stays null until something is registered.
      /// </summary>
      private Dictionary<Type, object> _services = null!;
      private ObjectCache _objectCache = null!;
      private CustomMetadata _customMetadata = null!;

      #endregion Private Fields

      #region Private Properties

      private IElrivioSession ElrivioSession { get; set; }

      private bool HasAllObjectsTemporaryUnlocked { get; set; }

      private HashSet<Guid> UnlockedObjects { get; }

      #endregion Private Properties

      #region Public Constructors

      public SessionExtender(IElrivioSession session, IElrivioSecurityUser currentUser)
      {
         ElrivioSession = session;
         UnlockedObjects = [];
         CurrentUser = currentUser;
      }

      #endregion Public Constructors

      #region Internal Properties

      internal IElrivioSecurityUser CurrentUser { get; set; }

      #endregion Internal Properties

      #region Internal Methods

      internal IElrivioSecurityUser GetCurrentUserFromSecurity()
      {
         return CurrentUser;
      }

      #endregion Internal Methods

      #region Public Methods

      public void Dispose()
      {
         DisposeCore();
         _customMetadata = null!;
         _objectCache = null!;
         _services = null!;
         _services = null!;
         CurrentUser = null!;
         ElrivioSession = null!;
         GC.SuppressFinalize(this);
      }

      protected virtual void DisposeCore()
      { }

      internal T? GetService<T>() where T : class
      {
         if (_services == null)
         {
            return null;
         }

         // A service stored under typeof(T) that is not a T yields null.
         return _services.TryGetValue(typeof(T), out var value) ? value as T : null;
      }

      internal void RegisterService<T>(object service) where T : class
      {
         ElrivioArgumentException.ThrowIfNull(service);
         ElrivioArgumentException.ThrowIfNotType<T>(service);

         // Registering the same T again replaces the earlier service.
         _services ??= new Dictionary<Type, object>(10);

         _services[typeof(T)] = service;
      }

      internal void UnregisterService<T>() where T : class
      {
         _services?.Remove(typeof(T));
      }

      public void SetAllObjectsAsTemporaryUnlocked(bool value = true)
      {
         HasAllObjectsTemporaryUnlocked = value;
      }

      public bool HasAllObjectsAsTemporaryUnlocked()
      {
         return HasAllObjectsTemporaryUnlocked;
      }

      public HashSet<Guid> GetUnlockedObjects()
      {
         return UnlockedObjects;
      }

      /// <summary>
      /// ReadWrite returns the cache as is, which may be null; any other request creates the cache
      /// first if it is missing.
      /// </summary>
      internal ObjectCache GetObjectCache(CustomMetadataRequest request)
      {
         if (request == CustomMetadataRequest.ReadWrite)
         {
            //this is always the session cache, an override prevents objects to be loaded into the cache!
            return _objectCache;
         }

         //this request mode creates the cache if missing, such that objects can be loaded into the object cache
         _objectCache ??= new ObjectCache();

         return _objectCache;
      }

      /// <summary>
      /// As ICustomMetadataProvider asks: a read request may get null, a ReadWrite request creates the
      /// metadata if it is missing.
      /// </summary>
      internal CustomMetadata GetCustomMetadata(CustomMetadataRequest request)
      {
         if (request != CustomMetadataRequest.ReadWrite)
         {
            return _customMetadata;
         }

         //this request mode creates the metadata if missing, such that values can be written into it
         _customMetadata ??= new CustomMetadata();

         return _customMetadata;
      }

      #endregion Public Methods
   }
}
