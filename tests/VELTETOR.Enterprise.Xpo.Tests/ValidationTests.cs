using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

public class ValidationTests
{
    private static IUnitOfWorkFactory Factory => TestSetup.UnitOfWorkFactory;

    /// <summary>
    /// The required-field rule of the class stops the commit with the extended validation
    /// exception; once the field is filled the same object commits.
    /// </summary>
    [Fact]
    public void RequiredRuleStopsCommitUntilFilled()
    {
        string code = TestSetup.Unique("req");
        using var unitOfWork = Factory.CreateUnitOfWork();
        var item = new TestItem(unitOfWork.Session) { Code = code };

        var exception = Assert.Throws<ExtendedValidationException>(() => unitOfWork.CommitChanges());
        Assert.Contains(exception.Result.Results, x => x.Rule.Id == "VR_TestItem_Name_Required" && x.Target == item);

        item.Name = code;
        unitOfWork.CommitChanges();
        Assert.False(item.IsNewObject);
    }

    /// <summary>
    /// A rule of warning level does not stop the commit, which keeps only errors; asked for warnings
    /// explicitly, the unit of work reports it.
    /// </summary>
    [Fact]
    public void WarningRuleOnlyWhenAskedFor()
    {
        string code = TestSetup.Unique("warn");
        using var unitOfWork = Factory.CreateUnitOfWork();
        var item = new TestItem(unitOfWork.Session) { Name = code, Code = code };

        var warnings = unitOfWork.ValidatePersistentObjectsToSave("Save", false, minimalValidationResultType: DevExpress.Persistent.Validation.ValidationResultType.Warning);
        Assert.Contains(warnings.Results, x => x.Rule.Id == "VR_TestItem_Json_Recommended" && x.Target == item);
        var errors = unitOfWork.ValidatePersistentObjectsToSave("Save", false);
        Assert.DoesNotContain(errors.Results, x => x.Rule.Id == "VR_TestItem_Json_Recommended");

        unitOfWork.CommitChanges();
    }

    /// <summary>
    /// The unique rule catches a duplicate among the unsaved objects and a duplicate of a stored
    /// record; a record being deleted in the same unit of work no longer counts.
    /// </summary>
    [Fact]
    public void UniqueRuleAgainstUnitOfWorkAndStore()
    {
        string code = TestSetup.Unique("uq");
        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            new TestItem(unitOfWork.Session) { Name = "a", Code = code };
            new TestItem(unitOfWork.Session) { Name = "b", Code = code };
            Assert.Throws<ExtendedValidationException>(() => unitOfWork.CommitChanges());
        }

        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            new TestItem(unitOfWork.Session) { Name = "stored", Code = code };
            unitOfWork.CommitChanges();
        }

        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            new TestItem(unitOfWork.Session) { Name = "duplicate", Code = code };
            Assert.Throws<ExtendedValidationException>(() => unitOfWork.CommitChanges());
        }

        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            unitOfWork.Query<TestItem>().Single(x => x.Code == code).Delete();
            new TestItem(unitOfWork.Session) { Name = "replacement", Code = code };
            unitOfWork.CommitChanges();
        }
    }

    /// <summary>
    /// A public aggregated reference of a class outside the model is validated with its owner on
    /// commit.
    /// </summary>
    [Fact]
    public void AggregatedReferenceIsValidatedOnCommit()
    {
        _ = TestSetup.DataLayer;
        var member = XpoCache.FindTypeInfo(typeof(AggregateHolder)).FindMember(nameof(AggregateHolder.Item), true);

        Assert.True(member.IsExtraValidationOnCommit);
    }

    private sealed class AggregateHolder
    {
        [DevExpress.Xpo.Aggregated]
        public TestItem Item { get; set; }
    }
}
