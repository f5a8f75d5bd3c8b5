using DevExpress.Xpo;
using DevExpress.Xpo.DB;
using DevExpress.Xpo.Metadata;
using Microsoft.Data.SqlClient;
using VELTETOR.Xpo.Mssql;
using Xunit;

namespace VELTETOR.Xpo.Tests;

public class MssqlConnectionProviderTests
{
    public class Asset : XPObject
    {
        public Asset(Session session) : base(session) { }
    }

    public class Machine : Asset
    {
        public Machine(Session session) : base(session) { }
    }

    public class WorkOrder : XPObject
    {
        public WorkOrder(Session session) : base(session) { }
    }

    /// <summary>
    /// Job: tables read WITH(NOLOCK) are XPObjectType and those of the classes added, with the
    /// tables of their persistent base classes; other tables are read as they are.
    /// </summary>
    [SqlClientFact]
    public void ReadsChosenTablesWithNoLock()
    {
        var dictionary = new ReflectionDictionary();
        using var provider = new ElrivioMssqlConnectionProvider(new SqlConnection("Data Source=127.0.0.1;Initial Catalog=bomes"), AutoCreateOption.SchemaAlreadyExists);

        provider.AddNoLockClassInfo(dictionary.GetClassInfo(typeof(Machine)));

        Assert.Equal("[dbo].[XPObjectType] N0 WITH(NOLOCK)", provider.FormatTable("dbo", "XPObjectType", "N0"));
        Assert.Equal("[dbo].[Machine] N0 WITH(NOLOCK)", provider.FormatTable("dbo", dictionary.GetClassInfo(typeof(Machine)).TableName, "N0"));
        Assert.Equal("[dbo].[Asset] N1 WITH(NOLOCK)", provider.FormatTable("dbo", dictionary.GetClassInfo(typeof(Asset)).TableName, "N1"));
        Assert.Equal("[dbo].[WorkOrder] N0", provider.FormatTable("dbo", dictionary.GetClassInfo(typeof(WorkOrder)).TableName, "N0"));
    }

    private sealed class ExposedProvider(SqlConnection connection) : ElrivioMssqlConnectionProvider(connection, AutoCreateOption.SchemaAlreadyExists)
    {
        public object ToDbParameter(object value) => ConvertToDbParameter(value, value == null ? TypeCode.Empty : Type.GetTypeCode(value.GetType()));
    }

    /// <summary>
    /// Model-type values go to the database as their key; other values as the base provider sends them.
    /// </summary>
    [SqlClientFact]
    public void SendsModelTypesAsTheirKey()
    {
        using var provider = new ExposedProvider(new SqlConnection("Data Source=127.0.0.1;Initial Catalog=bomes"));

        Assert.Equal(42, provider.ToDbParameter(new TestModelType(42)));
        Assert.Equal("text", provider.ToDbParameter("text"));
        Assert.Equal(DBNull.Value, provider.ToDbParameter(null));
    }
}
