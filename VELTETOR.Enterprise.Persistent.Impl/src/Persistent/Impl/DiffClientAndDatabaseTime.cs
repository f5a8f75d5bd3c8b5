/*
 * Tells whether the client clock and the database clock differ by more than a configured
 * tolerance. The database's UTC time is read through an XPO session, and the client's time comes
 * from DateTime.UtcNow.
 */
using System;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.Configuration;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Persistent.Impl;

public static class DiffClientAndDatabaseTime {
    /// <summary>
    /// A difference exactly equal to the tolerance counts as in range. With a 5 second tolerance, a
    /// database 7 seconds ahead or behind returns true, and one 3 seconds off either way returns
    /// false.
    /// </summary>
    public static bool IsClientTimeDiffrentThanDatabase(IElrivioSession session, IClientAndDatabaseTimeCompareConfiguration configuration) {
        GuardClientAndDatabaseTimeCompareConfiguration(configuration);
        var databaseDateTime = GetDatabaseActualUtcDateTime(session.Session);
        var clientDateTime = GetClientActualUtcDateTime();
        var toleranceInterval = configuration.ClientAndDatabaseTimeAllowedRangeInterval;
        var timeDifference = databaseDateTime - clientDateTime;
        return timeDifference > toleranceInterval || timeDifference < -toleranceInterval;
    }

    public static DateTime GetDatabaseActualUtcDateTime(Session session) {
        GuardSession(session);
        CriteriaOperator systDateFunction = new FunctionOperator(FunctionOperatorType.UtcNow);
        // The UtcNow function is evaluated through the session for the XPObjectType class, so the
        // time comes from the database server rather than from this machine.
        return (DateTime)session.Evaluate(typeof(XPObjectType), systDateFunction, null);
    }
    public static DateTime GetClientActualUtcDateTime() {
        return DateTime.UtcNow;
    }

    static void GuardSession(Session session) {
        if (session == null) {
            throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_DiffClientAndDatabaseTime_GuardSession_ConnectionNotDefined);
        }
    }
    static void GuardClientAndDatabaseTimeCompareConfiguration(IClientAndDatabaseTimeCompareConfiguration configuration) {
        if (configuration == null) {
            throw new ArgumentNullException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_DiffClientAndDatabaseTime_GuardClientAndDatabaseTimeCompareConfiguration_ConfigurationNotDefined);
        }
    }


}
