/*
 * Adds an extension method on ICustomFunctionOperatorRegister that registers four operators
 * extracting boolean, date, number and string values from JSON, each passed as the type argument
 * to RegisterCustomFunction.
 */
namespace VELTETOR.Enterprise.Xpo.FunctionOperators
{
   internal static class FunctionOperatorRegisterExtension
   {
      /// <summary>
      /// Registers the function operators extracting values from JSON
      /// </summary>
      public static void RegisterEsentXpoFunctionOperators(this ICustomFunctionOperatorRegister register)
      {
         register.RegisterCustomFunction<ExtractBooleanFromJsonOperator>();
         register.RegisterCustomFunction<ExtractDateTimeFromJsonOperator>();
         register.RegisterCustomFunction<ExtractNumberFromJsonOperator>();
         register.RegisterCustomFunction<ExtractStringFromJsonOperator>();
      }
   }
}
