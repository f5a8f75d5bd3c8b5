/*
 * Builds a schema, a calculated integer property and one record in one committed unit of work,
 * runs the scheduled recalculation for that property's id, then reads the record back in a fresh
 * unit of work to check the stored value.
 */
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.CustomProperties;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Persistent.Tests;

public class CustomPropertyTests
{
    /// <summary>Job: the scheduled recalculation evaluates a calculated custom property for every record of its schema and stores the value.</summary>
    [Fact]
    public async Task CalculatedPropertiesAreRecalculated()
    {
        int propertyId;
        using (var uow = TestSetup.Factory.CreateUnitOfWork())
        {
            var schema = new CustomPropertySchema(uow.Session) { Code = TestSetup.Unique("cps"), Name = "Machines", SupportedObjectType = typeof(TestMachine).ToBusinessModelType() };
            var property = new CustomProperty(uow.Session)
            {
                Code = "NameLength", Name = "Name length", CustomPropertySchema = schema, PropertyType = CustomPropertyType.Calculated,
                DataType = CustomPropertyDataType.Integer, Expression = "Len([Name])", CronExpression = "0 0 * ? * * *",
            };
            var machine = new TestMachine(uow.Session) { Name = "Lathe 7", Schema = schema };
            uow.CommitChanges();
            // Only the id leaves the unit of work; the recalculation opens its own units of work
            // from the factory it is given.
            propertyId = property.Id;
        }

        await ScheduledCustomPropertiesManager.RecalculateCustomPropertiesAsync(TestSetup.Factory, new List<int> { propertyId });

        using var check = TestSetup.Factory.CreateUnitOfWork();
        var stored = check.Query<TestMachine>().ToArray().Single(x => x.Name == "Lathe 7");
        // Len([Name]) over "Lathe 7" counts seven characters, so the stored value must be 7.
        Assert.Equal(7, stored.GetCustomValueInt32("NameLength"));
    }
}
