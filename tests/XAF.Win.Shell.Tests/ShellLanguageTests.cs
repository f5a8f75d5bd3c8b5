/*
 * Drives the main window's language and regional format actions as admin and checks the offered
 * languages, the model aspect, the localization's language and culture, and the status text before
 * and after. It also checks the values stored on the user row.
 */
using System.Windows.Forms;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Win.Controllers;
using VELTETOR.Enterprise.Xpo;
using Xunit;

namespace XAF.Win.Tests;

public sealed partial class WinApplicationTests
{
    [Fact]
    public void Language_and_regional_format_actions_store_the_choice_on_the_user_and_apply_it()
    {
        RecreateDatabase();
        var languages = new List<string>();
        string? aspect = null, language = null, culture = null, statusBefore = null, statusAfter = null;
        ElrivioRegionalFormat? format = null;
        RunAsAdmin(app =>
        {
            var controller = app.MainWindow.GetController<GeneralWinMainWindowController>();
            // Item data are language codes; the expected order is the default key, then English,
            // then Czech.
            languages.AddRange(controller.LanguageAction.Items.Select(i => (string)i.Data));
            // the window template controller's status bar names the language shown
            var template = app.MainWindow.GetController<ElrivioWinWindowTemplateController>();
            // The status message is refreshed first, so its last entry names the language shown
            // before any change.
            template.UpdateWindowStatusMessage();
            statusBefore = template.StatusMessages.Last();

            // the user picks Czech: it is stored on the user and becomes the model's language
            controller.LanguageAction.DoExecute(controller.LanguageAction.Items.First(i => (string)i.Data == ElrivioLanguage.Czech.ToCode()));
            aspect = ((DevExpress.ExpressApp.Model.Core.ModelApplicationBase)app.Model).CurrentAspect;
            language = XpoCache.Localization.LocalLanguage.ToString();
            statusAfter = template.StatusMessages.Last();

            // then the British regional format: stored on the user, the localization formats with it
            controller.RegionalFormatAction.DoExecute(controller.RegionalFormatAction.Items.First(i => Equals(i.Data, ElrivioRegionalFormat.GB)));
            format = XpoCache.Localization.LocalRegionalFormat;
            // The chosen regional format sets the localization's culture; GB is expected to give
            // en-GB.
            culture = XpoCache.Localization.LocalRegionalFormatCulture.Name;

            // back to the developer language ("default"): the user's stored language stays
            controller.LanguageAction.DoExecute(controller.LanguageAction.Items.First(i => (string)i.Data == GeneralWinMainWindowController.DEFAULT_LANGUAGE_KEY));
        });

        Assert.Equal(new[] { GeneralWinMainWindowController.DEFAULT_LANGUAGE_KEY, ElrivioLanguage.English.ToCode(), ElrivioLanguage.Czech.ToCode() }, languages);
        Assert.Equal("cs", aspect);
        Assert.Equal("Czech", language);
        Assert.EndsWith(": " + ElrivioLanguage.English.FindTranslation(null), statusBefore);
        Assert.EndsWith(": " + ElrivioLanguage.Czech.FindTranslation(null), statusAfter);
        Assert.Equal(ElrivioRegionalFormat.GB, format);
        Assert.Equal("en-GB", culture);
        // The last action went back to the default language, yet the row still holds Czech and GB
        // as integers, so choosing the default does not overwrite the stored language.
        Assert.Equal($"{(int)ElrivioLanguage.Czech} {(int)ElrivioRegionalFormat.GB}",
            Execute(database, "select \"Language\" || ' ' || \"RegionalFormat\" from \"PermissionPolicyUser\" where \"UserName\" = 'admin'"));
    }
}
