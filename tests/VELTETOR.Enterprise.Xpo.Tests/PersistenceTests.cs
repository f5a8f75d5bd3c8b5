using System.Text.Json.Nodes;
using DevExpress.Data.Filtering;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

public class PersistenceTests
{
    private static IUnitOfWorkFactory Factory => TestSetup.UnitOfWorkFactory;

    /// <summary>
    /// An object is created and committed, found by key and by criteria from a second unit
    /// of work, changed there, and deleted.
    /// </summary>
    [Fact]
    public void CreateFindChangeDelete()
    {
        string name = TestSetup.Unique("item");
        int id;
        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            var item = new TestItem(unitOfWork.Session) { Name = name, Code = name, Amount = 10m };
            Assert.True(item.IsNewObject);
            unitOfWork.CommitChanges();
            id = item.Id;
        }

        Assert.True(id > 0);
        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            var byKey = unitOfWork.GetObjectByKey<TestItem>(id);
            var byCriteria = unitOfWork.Session.FindObject<TestItem>(CriteriaOperator.Parse("Name = ? And Amount > 5", name));
            Assert.Same(byKey, byCriteria);
            Assert.False(byKey.IsNewObject);
            byKey.Amount = 20m;
            Assert.True(byKey.IsPropertyChanged(nameof(TestItem.Amount)));
            unitOfWork.CommitChanges();
        }

        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            var item = unitOfWork.Query<TestItem>().Single(x => x.Name == name);
            Assert.Equal(20m, item.Amount);
            item.Delete();
            unitOfWork.CommitChanges();
        }

        using (var unitOfWork = Factory.CreateUnitOfWork())
        {
            Assert.Null(unitOfWork.GetObjectByKey<TestItem>(id));
        }
    }

    /// <summary>
    /// A nested unit of work sees the parent's objects and commits its changes into the
    /// parent, which alone writes them to the store.
    /// </summary>
    [Fact]
    public void NestedUnitOfWorkCommitsIntoItsParent()
    {
        string name = TestSetup.Unique("nested");
        using var parent = Factory.CreateUnitOfWork();
        var item = new TestItem(parent.Session) { Name = name, Code = name, Amount = 1m };

        using (var nested = parent.BeginNestedUnitOfWork())
        {
            Assert.True(nested.IsNested);
            var nestedItem = nested.GetNestedObject(item);
            nestedItem.Amount = 2m;
            new TestItem(nested.Session) { Name = name + "_child", Code = name + "_c", Amount = 3m };
            nested.CommitChanges();
        }

        Assert.Equal(2m, item.Amount);
        using (var other = Factory.CreateUnitOfWork())
        {
            Assert.Empty(other.Query<TestItem>().Where(x => x.Name.StartsWith(name)));
        }

        parent.CommitChanges();
        using (var other = Factory.CreateUnitOfWork())
        {
            Assert.Equal(new[] { 2m, 3m }, other.Query<TestItem>().Where(x => x.Name.StartsWith(name)).Select(x => x.Amount).OrderBy(x => x).ToArray());
        }
    }

    /// <summary>
    /// Tags edited only on the nested copy reach the parent's tags when the nested unit of work
    /// commits.
    /// </summary>
    [Fact]
    public void NestedTagEditsReachTheParent()
    {
        using var parent = Factory.CreateUnitOfWork();
        var item = new TestTagged(parent.Session);
        ITaggingSupported tagged = item;
        Assert.Equal(0, tagged.Tags.Count);

        using (var nested = parent.BeginNestedUnitOfWork())
        {
            ((ITaggingSupported)nested.GetNestedObject(item)).Tags.Add("red");
            nested.CommitChanges();
        }

        Assert.True(tagged.Tags.HasTag("red"));
    }

    /// <summary>
    /// A JSON bag over a record's Json text, wired to the record as a business class wires one:
    /// an array value counts as a change of its key, and replacing the values reports each removed
    /// key as "#key" and keeps the escaped quotes of the new strings as they are.
    /// </summary>
    [Fact]
    public void JsonBagReportsItsKeysToTheRecord()
    {
        using var unitOfWork = Factory.CreateUnitOfWork();
        var item = new TestItem(unitOfWork.Session) { Name = TestSetup.Unique("json"), Json = "{\"list\":[1],\"old\":1}" };
        var bag = new XpoJsonObject(item.Json, (key, oldValue, newValue) => item.TriggerJsonOnChangedEvent(key, oldValue as JsonNode, newValue as JsonNode), json => item.Json = json);

        bag.SetValue("list", new[] { 1, 2 });
        Assert.True(item.IsPropertyChanged("#list"));

        bag.ReplaceValues("{\"say\":\"a \\\"b\\\"\"}");
        Assert.True(item.IsPropertyChanged("#old"));
        Assert.Equal("a \"b\"", bag.GetValueString("say"));
    }
}
