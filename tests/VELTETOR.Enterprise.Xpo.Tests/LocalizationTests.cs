using VELTETOR.Enterprise.Xpo.Globalization.Data;
using Xunit;

namespace VELTETOR.Enterprise.Xpo.Tests;

public class LocalizationTests
{
    /// <summary>
    /// The data localizer writes the texts of a data set to an xlsx dictionary and reads the
    /// translations back from that file into an empty data set.
    /// </summary>
    [Fact]
    public void DictionaryRoundTripThroughXlsx()
    {
        _ = TestSetup.DataLayer;
        var typeInfo = XpoCache.FindTypeInfo(typeof(TestItem));
        var nameMember = typeInfo.FindMember(nameof(TestItem.Name), true);

        var dataSet = new DataSetToLocalize();
        var item = dataSet.FindOrCreateObjectType(typeInfo).FindOrCreateObjectToLocalize("ITEM-1");
        item.AddMember(nameMember, "Hello").AddLocalization("cs", "Ahoj", "Nazdar");

        var localizer = new ElrivioDataLocalizer(ElrivioTypesInfo.Instance);
        localizer.Languages.Add("cs");
        var file = new FileInfo(Path.Combine(Path.GetTempPath(), TestSetup.Unique("vt_localization") + ".xlsx"));
        localizer.ExportToXlsx(dataSet, file);

        var loaded = new DataSetToLocalize();
        localizer.LoadFromExistingLocalizationExcelFile(loaded, file);

        var member = loaded.FindObjectType(typeInfo).FindObjectToLocalize("ITEM-1").FindMember(nameof(TestItem.Name));
        Assert.Equal("Hello", member.Value);
        Assert.Equal(("Ahoj", "Nazdar"), (member.Localizations["cs"].HumanTranslation, member.Localizations["cs"].MachineTranslation));
    }
}
