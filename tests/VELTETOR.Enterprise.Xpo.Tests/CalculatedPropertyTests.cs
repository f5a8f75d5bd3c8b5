using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

public class CalculatedPropertyTests
{
    /// <summary>
    /// A change of Price or Quantity registers the calculated Total, which the commit
    /// recalculates and stores; a later change in another unit of work recalculates it again.
    /// </summary>
    [Fact]
    public void TotalIsRecalculatedOnCommit()
    {
        // A data layer of its own, not disposed: disposing one also disposes the process-wide
        // XpoDefault layer of the shared data layer.
        _ = TestSetup.DataLayer;
        var factory = ElrivioDataLayerFactory.Create<CalculationDataLayerFactory>().CreateUnitOfWorkFactory();
        int id;
        using (var unitOfWork = factory.CreateUnitOfWork())
        {
            var order = new TestOrder(unitOfWork.Session) { Price = 2.5m, Quantity = 4 };
            Assert.True(order.PersistentPropertyCalculator.IsPropertyUpdateRegistered(nameof(TestOrder.Total)));
            unitOfWork.CommitChanges();
            Assert.False(order.PersistentPropertyCalculator.IsPropertyUpdateRegistered(nameof(TestOrder.Total)));
            id = order.Id;
        }

        using (var unitOfWork = factory.CreateUnitOfWork())
        {
            var order = unitOfWork.GetObjectByKey<TestOrder>(id);
            Assert.Equal(10m, order.Total);
            order.Quantity = 6;
            unitOfWork.CommitChanges();
        }

        using (var unitOfWork = factory.CreateUnitOfWork())
        {
            Assert.Equal(15m, unitOfWork.GetObjectByKey<TestOrder>(id).Total);
        }
    }
}
