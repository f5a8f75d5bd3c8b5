using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Enterprise.BusinessModelling.DMS;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace VELTETOR.Enterprise.Persistent.Tests;

/// <summary>The business model classes of 017 over the data layer of a program (in-memory store).</summary>
public class BusinessModelTests
{
    private static IUnitOfWorkFactory Factory => TestSetup.Factory;

    /// <summary>Job: the application keeps at least one administrator; deleting the last one is refused.</summary>
    [Fact]
    public void DeletingTheLastAdministratorIsRefused()
    {
        using var uow = Factory.CreateUnitOfWork();
        var admins = uow.Query<PermissionPolicyUser>().ToArray().Where(u => u.AccountType == SecurityAccountType.AdministratorAccount).ToArray();
        Assert.NotEmpty(admins);

        foreach (var admin in admins.Take(admins.Length - 1))
        {
            admin.Delete();
        }
        var error = Assert.ThrowsAny<Exception>(() => admins[^1].Delete());
        Assert.Contains("dministrator", error.Message);
    }

    /// <summary>Job: a document made from a stream just written (not rewound) stores and hashes its whole content.</summary>
    [SkiaFact]
    public void DocumentFromStreamNotRewoundKeepsItsWholeContent()
    {
        byte[] content = Encoding.UTF8.GetBytes("written " + TestSetup.Unique("dms"));
        using var stream = new MemoryStream();
        stream.Write(content, 0, content.Length);

        using var uow = Factory.CreateUnitOfWork();
        var document = DocumentManager.CreateFromStream(uow, stream, "written.txt");

        using (var sha = SHA512.Create())
        {
            Assert.Equal(Convert.ToBase64String(sha.ComputeHash(content)), document.ContentHash);
        }
        Assert.Equal(content, DocumentManager.GetContent(document));
    }

    /// <summary>Job: a notification link whose filter compares with '>' keeps the attributes written after it.</summary>
    [Fact]
    public void NotificationLinkWithComparisonInFilterIsValid()
    {
        using var uow = Factory.CreateUnitOfWork();
        var template = new TriggeredNotificationTemplate(uow.Session)
        {
            Code = TestSetup.Unique("nt"), Name = "Roles", NotificationObjectType = typeof(TestRole).ToBusinessModelType(),
            IsNotificationInHtml = true,
            NotificationBody = "<NotificationLink Filter=\"[Id] > 1\" Action=\"OpenList\" ViewId=\"TestRole_ListView\">Roles</NotificationLink>",
        };

        Assert.Null(template.NotificationBodyTemplateErrors);
    }

    /// <summary>Job: an interval typed into the trigger's editor, stored in the editor's unit, reads back as typed.</summary>
    [Fact]
    public void TriggerIntervalTypedInItsEditorReadsBackAsTyped()
    {
        var options = typeof(TaskJobTrigger).GetProperty(nameof(TaskJobTrigger.RepeatInterval))!.GetCustomAttribute<TimeSpanEditorOptionsAttribute>()!;
        using var uow = Factory.CreateUnitOfWork();
        var trigger = new TaskJobTrigger(uow.Session);

        trigger.RepeatInterval = options.CreateTimeSpanConverter(false).ConvertFromStringToDouble("90m")!.Value;

        Assert.Equal(TimeSpan.FromMinutes(90), trigger.RepeatIntervalAsTimeSpan());
    }
}
