using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Scripting;
using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

public class ScriptingTests
{
    /// <summary>
    /// Enabling scripting compiles the loaded scripts with Roslyn (a reference line written
    /// with its semicolon included); an after-construction script then runs for every new object
    /// of its type, until scripting is disabled.
    /// </summary>
    [Fact]
    public void AfterConstructionScriptRunsWhileEnabled()
    {
        var factory = TestSetup.UnitOfWorkFactory;
        TestScriptLoader.Scripts.Add(new ScriptDefinition
        {
            Guid = Guid.NewGuid(),
            Code = "SET_AMOUNT",
            Name = "Set amount",
            ScriptEvent = ScriptEvent.ObjectAfterConstruction,
            ObjectType = BusinessModelType.CreateNew(1, XpoCache.FindTypeInfo(typeof(TestItem))),
            References = "using System.Globalization;",
            SourceCode = "((VELTETOR.Enterprise.Xpo.Tests.TestItem)targetObject).Amount = decimal.Parse(\"42\", CultureInfo.InvariantCulture);",
        });
        try
        {
            factory.EnableScripting(throwExpcetionOnCompilationError: true, recreateCache: true);
            using (var unitOfWork = factory.CreateUnitOfWork())
            {
                Assert.Equal(42m, new TestItem(unitOfWork.Session).Amount);
            }

            factory.DisableScripting(clearCache: true);
            using (var unitOfWork = factory.CreateUnitOfWork())
            {
                Assert.Equal(0m, new TestItem(unitOfWork.Session).Amount);
            }
        }
        finally
        {
            factory.DisableScripting(clearCache: true);
            TestScriptLoader.Scripts.Clear();
        }
    }
}
