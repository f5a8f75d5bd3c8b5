using System;

namespace VELTETOR.Utils;

/// <summary>
/// Various extension methods or <see cref="string"/> and other classes.
/// </summary>
public static class BrowserExtension
{
    /// <summary>
    /// Opens url in the default browser.
    /// </summary>
    /// <param name="url">Url.</param>
    /// <exception cref="ArgumentException">Thrown if <paramref name="url"/> is not valid url.</exception>
    public static void OpenInDefaultBrowser(this string url)
    {
        url.OpenInDefaultBrowser(true);
    }

    /// <inheritdoc cref="OpenInDefaultBrowser(string)"/>
    /// <param name="throwExceptionWhenUrlIsInvalid">
    /// If true throws <see cref="ArgumentException"/> in case <paramref name="url"/> 
    /// is not valid.
    /// </param>
    public static void OpenInDefaultBrowser(this string url, bool throwExceptionWhenUrlIsInvalid)
    {
        // When validation is turned off, the text is passed to the shell as it is, so any string
        // is started, not only web links.
        if (throwExceptionWhenUrlIsInvalid && !url.IsValidUrl())
        {
            throw new ArgumentException($"Specified url ({url}) is not valid. It is not possible to open it in the browser.", nameof(url));
        }

        url.StartWithShell();
    }
}
