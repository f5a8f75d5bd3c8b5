using System;
using System.ComponentModel;
using DevExpress.Persistent.Validation;
using VELTETOR.Utils.Exceptions;

namespace VELTETOR.Enterprise.Xpo;

/// <summary>
/// Process-wide settings read by every session; values set here affect all factories and units of
/// work in the process.
/// </summary>
public static class SessionOptions
{
    /// <summary>
    /// Gets a value indicating whether or not a custom validation exception producer has been set.
    /// </summary>
    public static bool HasCustomValidationExceptionProducer => CustomValidationExceptionProducer != null;

    /// <summary>
    /// Gets the custom validation exception producer function.
    /// </summary>
    internal static Func<RuleSetValidationResult, Exception>? CustomValidationExceptionProducer { get; private set; }

    /// <summary>
    /// Specifies a function that converts RuleSetValidationResult instances to exception instances.
    /// </summary>
    /// <typeparam name="TException"></typeparam>
    /// <param name="exceptionProducer"></param>
    public static void SetCustomValidationExceptionProducer<TException>(Func<RuleSetValidationResult, TException> exceptionProducer) where TException : Exception, IValidationException
    {
        // Stored as the base delegate type; the generic constraint only guarantees at registration
        // that produced exceptions implement IValidationException.
        CustomValidationExceptionProducer = exceptionProducer;
    }
    /// <summary>
    /// Specifies maximum number of parameters in SQL-query.
    /// </summary>
    [DefaultValue(2000)]
    public static int MaximumNumberOfParametersInQuery { get; set; } = 2000;

    /// <summary>
    /// Gets or sets a value indicating whether to remove unchanged members when executing sql update command. Member can be changed in triggers so if set to false whole object will be updated.
    /// </summary>
    [DefaultValue(true)]
    public static bool RemoveUnchangedMembersFromSqlUpdateInInfoExtender { get; set; } = true;
}
