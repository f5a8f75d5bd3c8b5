using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.SystemModule;
using DevExpress.ExpressApp.Utils;
using DevExpress.Xpo;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Xaf.Code.Globalization;

/// <summary>
/// Holds the localizable items of one model aspect; the lists stay null until an item is added, so
/// callers must allow null as well as empty.
/// </summary>
public class LocalizationModelAspect {

    public string Aspect { get; }

    public List<LocalizationNavigationItem> NavigationItems { get; set; }
    public List<LocalizationXafAction> XafActions { get; set; }
    public List<LocalizationEnumItem> Enums { get; set; }
    public List<LocalizationClassItem> Classes { get; set; }
    public List<LocalizationTabItem> LayoutTabs { get; set; }


    /// <summary>
    /// LayoutTabs is not checked, so an aspect holding only layout tabs still counts as empty.
    /// </summary>
    public bool IsEmpty =>
         !(NavigationItems?.Count > 0 ||
         XafActions?.Count > 0 ||
         Enums?.Count > 0 ||
         Classes?.Count > 0);

    public LocalizationModelAspect(string aspect) {
        Aspect = aspect;
    }


    /// <summary>
    /// Always drops properties known to the framework from cloned classes; by default locked items
    /// are skipped too.
    /// </summary>
    public LocalizationModelAspect CloneForTranslation(string[] namespaces, IApplicationTranslationOptions options = null, bool onlyUnlocked = true) {
        return CloneCore(namespaces, onlyUnlocked, true, options);
    }

    /// <summary>
    /// Gets a shallow copy of the specified <see cref="LocalizationModelAspect"/> instance, 
    /// containing only those items whose namespaces match the specified values.
    /// </summary>
    /// <param name="namespaces">An array of namespaces for which to clone objects.</param>
    /// <param name="onlyUnlocked">Indicates whether to clone only unlocked objects (<see langword="true"/>) or all objects (<see langword="false"/>).</param>
    /// <param name="excludeTranslationKnownProperties"><see langword="true"/> to exclude from translation properties that are known to the framework itself.</param>
    /// <param name="options">Translation options that allow you to specify which object types are candidates for translation.</param>
    /// <returns>A copy of the current <see cref="LocalizationModelAspect"/> instance.</returns>
    private LocalizationModelAspect CloneCore(string[] namespaces, bool onlyUnlocked, bool excludeTranslationKnownProperties, IApplicationTranslationOptions options) {
        // Ensure the new LocalizationModelAspect is initialized with the same Aspect
        var clone = new LocalizationModelAspect(Aspect);

        // Early return if no namespaces are provided
        if (namespaces == null || namespaces.Length == 0) {
            // With no namespaces the clone has only the aspect set and every list null, so nothing
            // is selected for translation.
            return clone;
        }

        // Select and copy NavigationItems if options or default settings allow
        if (options?.Navigation ?? true) {
            // A null options object means every category is included; each flag only narrows the
            // selection.
            if (NavigationItems != null) {
                foreach (var item in NavigationItems) {
                    // Include item only if onlyUnlocked is false or item is unlocked, and if the name matches any namespace
                    if ((!onlyUnlocked || !item.LockTranslation) && (string.IsNullOrWhiteSpace(item.TargetClassType) || namespaces.Any(item.TargetClassType.StartsWith))) {
                        (clone.NavigationItems ??= []).Add(item);
                    }
                }
            }
        }

        // Select and copy XafActions if options or default settings allow
        if (options?.XafActions ?? true) {
            if (XafActions != null) {
                foreach (var item in XafActions) {
                    // Include item only if onlyUnlocked is false or item is unlocked, and if the full name matches any namespace
                    if ((!onlyUnlocked || !item.LockTranslation) && (string.IsNullOrWhiteSpace(item.FullName) || namespaces.Any(item.FullName.StartsWith))) {
                        (clone.XafActions ??= []).Add(item);
                    }
                }
            }
        }

        // Select and copy Enums if options or default settings allow
        if (options?.Enums ?? true) {
            if (Enums != null) {
                foreach (var item in Enums) {
                    // Include item only if onlyUnlocked is false or item is unlocked, and if the full name matches any namespace
                    if ((!onlyUnlocked || !item.LockTranslation) && (string.IsNullOrWhiteSpace(item.FullName) || namespaces.Any(item.FullName.StartsWith))) {
                        (clone.Enums ??= []).Add(item);
                    }
                }
            }
        }

        // Select and copy Classes with cloned properties if options or default settings allow
        if (options?.BusinessModel ?? true) {
            // Classes are the only items copied through Clone, so their property lists can be
            // filtered; the other items are shared with the source aspect.
            if (Classes != null) {
                foreach (var item in Classes) {
                    // Include item only if onlyUnlocked is false or item is unlocked, and if the full name matches any namespace
                    if ((!onlyUnlocked || !item.LockTranslation) && (string.IsNullOrWhiteSpace(item.FullName) || namespaces.Any(item.FullName.StartsWith))) {
                        (clone.Classes ??= []).Add(item.Clone(excludeTranslationKnownProperties));
                    }
                }
            }
        }

        // Layout tabs use the same lock and prefix rules as navigation items, matching on
        // TargetClassType.
        if (options?.Layout ?? true) {
            if (LayoutTabs != null) {
                foreach (var item in LayoutTabs) {
                    // Include item only if onlyUnlocked is false or item is unlocked, and if the name matches any namespace
                    if ((!onlyUnlocked || !item.LockTranslation) && (string.IsNullOrWhiteSpace(item.TargetClassType) || namespaces.Any(item.TargetClassType.StartsWith))) {
                        (clone.LayoutTabs ??= []).Add(item);
                    }
                }
            }
        }

        // Return the cloned instance with filtered properties
        return clone;
    }

}
