#nullable enable
namespace VELTETOR.Enterprise.Xpo
{
   using VELTETOR.Enterprise.BusinessModelling.Security;

   /// <summary>
   /// Default extender: Connects the <see cref="ElrivioNestedUnitOfWork"/> to the
   /// <see cref="IElrivioSecurityUser"/>
   /// </summary>
   internal sealed class NestedUnitOfWorkExtender : UnitOfWorkExtender
   {
      /// <summary>
      /// Keeps the nested unit of work typed for this extender; the base class receives it too.
      /// </summary>
      private ElrivioNestedUnitOfWork NestedUnitOfWork { get; }

      public NestedUnitOfWorkExtender(ElrivioNestedUnitOfWork uow, IElrivioSecurityUser currentUser) : base(uow, currentUser)
      {
         NestedUnitOfWork = uow;
      }
   }
}
