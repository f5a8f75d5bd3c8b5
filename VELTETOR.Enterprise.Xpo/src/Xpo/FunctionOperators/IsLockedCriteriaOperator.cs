using DevExpress.Data.Filtering;
using System;

namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   /// <summary>
   /// IsLocked operator for filter option. If this operator is used, filter also returns locked records.
   /// </summary>
   /// <remarks>WARRNING!!!! use only if you have hooks for locking blocking user actions. Otherwise user can overfil the lock.</remarks>
   public class IsLockedCriteriaOperator : ICustomFunctionOperator
   {
      /// <summary>
      /// Register operator into CriteriaOperator
      /// </summary>
      public static void Register()
      {
      }

      private static readonly IsLockedCriteriaOperator instance;

      /// <summary>
      /// Operator name
      /// </summary>
      public const string OperatorName = "IsLocked";

      /// <summary>
      /// Registers only when the name is not yet taken.
      /// </summary>
      static IsLockedCriteriaOperator()
      {
         instance = new IsLockedCriteriaOperator();
         if (CriteriaOperator.GetCustomFunction(OperatorName) == null)
            CriteriaOperator.RegisterCustomFunction(instance);
      }

      #region Implementation of ICustomFunctionOperator

      /// <inheritdoc cref="ICustomFunctionOperator.Evaluate"/>
      public object Evaluate(params object[] operands)
      {
         if (operands == null || operands.Length != 1)
         {
            throw new ArgumentException($"Only one operand is allowed! Operand count: {operands?.Length}");
         }

         var lockedObject = operands[0] as VELTETOR.Enterprise.BusinessModelling.ObjectLocking.IBaseObjectLocking;

         // A temporary unlock makes a locked object count as unlocked.
         return lockedObject != null && lockedObject.IsLocked && !lockedObject.IsTemporarilyUnlocked();
      }

      /// <inheritdoc cref="ICustomFunctionOperator.Name"/>
      public string Name => OperatorName;

      /// <inheritdoc cref="ICustomFunctionOperator.ResultType"/>
      public Type ResultType(params Type[] operands)
      {
         return typeof(bool);
      }

      #endregion
   }
}
