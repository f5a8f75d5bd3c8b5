/*
 * Event data that carries the code of a newly chosen language.
 */
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers;

public class LanguageChangedArgs : EventArgs
{
    public string LanguageCode { get; }
    public LanguageChangedArgs(string languageCode)
        => LanguageCode = languageCode;
}
