/*
 * Checks the name helpers for people through a minimal Person class. The class only stores the
 * name parts and routes its full name and initials to those helpers. Each theory row parses one
 * input string into titles and name parts, then compares the parts, the composed full name and
 * both forms of initials.
 */
using VELTETOR.Enterprise.BusinessModelling.Organization;
using Xunit;

namespace VELTETOR.Enterprise.Base.Tests;

public class PersonTests
{
    private sealed class Person : IPerson, IPersonFullNameBuilder
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string MiddleName { get; set; }
        public string TitleBeforeName { get; set; }
        public string TitleAfterName { get; set; }
        public string Initials { get; set; }
        public string SimpleInitials { get; set; }
        /// <summary>
        /// True lets UpdateInitials overwrite Initials from the name; the manual-initials test sets
        /// it to false.
        /// </summary>
        public bool AreInitialsSynchronized { get; set; } = true;
        public string IdOriginal { get; set; }
        public string Name => this.ComposeFullName();

        /// <summary>
        /// The flag is ignored; initials and simple initials are recomputed on every call.
        /// </summary>
        public void UpdateName(bool force = false)
        {
            this.UpdateInitials();
            this.UpdateSimpleInitials();
        }
    }

    [Theory]
    // Czech titles, several before the name
    [InlineData("Ing. Mgr. Novák Jan Ph.D.", "Ing. Mgr.", "Novák", null, "Jan", "Ph.D.", "Novák Jan", "J.N.", "JN")]
    // English titles
    [InlineData("Mr. Smith John jr.", "Mr.", "Smith", null, "John", "jr.", "Smith John", "J.S.", "JS")]
    // titles typed without dot, diacritics or case are stored as listed
    [InlineData("ing NOVÁK Jan csc", "Ing.", "NOVÁK", null, "Jan", "CSc.", "NOVÁK Jan", "J.N.", "JN")]
    // middle names between the last and the first name
    [InlineData("Dvořák Antonín Leopold Karel", null, "Dvořák", "Antonín Leopold", "Karel", null, "Dvořák Karel", "K.D.", "KD")]
    public void Full_name_and_initials_come_out_right(string input, string before, string last, string middle, string first, string after,
        string fullName, string initials, string simpleInitials)
    {
        var person = new Person();

        person.UpdatePersonPartsByName(input);
        person.UpdateName();

        Assert.Equal(before, person.TitleBeforeName);
        Assert.Equal(last, person.LastName);
        Assert.Equal(middle, person.MiddleName);
        Assert.Equal(first, person.FirstName);
        Assert.Equal(after, person.TitleAfterName);
        // In every row the full name is the last name followed by the first name, without titles
        // or middle names. The initials take the first name's letter before the last name's
        // letter, with dots; the simple initials are the same letters without dots.
        Assert.Equal(fullName, person.ComposeFullName());
        Assert.Equal(initials, person.Initials);
        Assert.Equal(simpleInitials, person.SimpleInitials);
    }

    [Fact]
    public void Manually_entered_initials_are_kept()
    {
        var person = new Person { FirstName = "Jan", LastName = "Novák", Initials = "JaNo", AreInitialsSynchronized = false };

        person.UpdateInitials();

        Assert.Equal("JaNo", person.Initials);
    }

    [Theory]
    [InlineData(20, "Novák J.")]
    [InlineData(5, "j.N.")]
    public void Short_name_falls_back_to_initials(int maxSize, string expected)
    {
        var person = new Person { FirstName = "jan", LastName = "Novák" };

        // With enough room the result is the last name and the first initial. At five characters
        // it drops to initials, keeping the lower-case first letter as it was entered.
        Assert.Equal(expected, person.ComposeShortName(maxSize));
    }

    [Theory]
    [InlineData("CS", LocalizationMode.ThrowException, typeof(PersonSupportedTitleCs))]
    [InlineData("de", LocalizationMode.ReturnDefaultValues, typeof(PersonSupportedTitleEn))]
    public void Title_set_is_chosen_by_culture(string culture, LocalizationMode mode, Type expected)
    {
        // The upper-case code still selects PersonSupportedTitleCs, and an unsupported code falls
        // back to PersonSupportedTitleEn when default values are allowed.
        Assert.IsType(expected, PersonExtension.GetPersonTitles(culture, mode));
    }

    [Fact]
    public void Unknown_culture_throws_by_default()
    {
        Assert.Throws<NotSupportedException>(() => PersonExtension.GetPersonTitles("de"));
    }
}
