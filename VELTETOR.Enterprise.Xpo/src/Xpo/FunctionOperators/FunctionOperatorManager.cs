
/*
 * Registers the custom criteria functions by calling each class's Register method; for the classes
 * shown, Register is empty and only forces the static constructor to run, which registers the
 * operator unless its name is already taken.
 */
namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   public static class FunctionOperatorManager
   {
      /// <summary>
      /// Registruje všechny custom funkce
      /// </summary>
      public static void RegisterAll()
      {
         // A static constructor runs at most once per process, so calling RegisterAll again
         // registers nothing twice.
         AddUtcTimeSpan.Register();
         GetNumberOfSecondsInTimeSpan.Register();
         IsWithinRelativeInterval.Register();
         SubstractSecondsFromDate.Register();
         DateTimeDiffInTimeSpan.Register();
         IsLockedCriteriaOperator.Register();
         HasTagCriteriaOperator.Register();
         ToUtcCriteriaOperator.Register();
         IsValidCronExpressionOperator.Register();
         IsValidEmailOperator.Register();
         IsValidIpAddressOperator.Register();
         IsValidUriOperator.Register();
         IsValidUrlOperator.Register();
         HasOnlyAlphaNumericsOperator.Register();
         ToHoursAndMinutesOperator.Register();
         ToLocalDateTimeCriteriaOperator.Register();
         IsValidUserNameOperator.Register();
      }
   }
}
