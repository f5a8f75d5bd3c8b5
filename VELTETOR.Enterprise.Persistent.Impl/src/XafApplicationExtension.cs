namespace VELTETOR.Enterprise;

using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Persistent.Impl.Reporting;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Reporting;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.ReportsV2;
using System;
using System.Collections.Concurrent;

/// <summary>
/// Provides extension methods for the <see cref="XafApplication"/> class.
/// </summary>
/// <remarks>
/// This static class contains methods to extend the functionality of the <see cref="XafApplication"/> class,
/// such as retrieving icons associated with types.
/// </remarks>
public static partial class XafApplicationExtension
{
    /// <summary>
    /// Shared by every application instance in the process; keyed by type only, so two applications
    /// with different models get the same cached icon.
    /// </summary>
    private static ConcurrentDictionary<Type, byte[]?> typeIconCache = null!;
    /// <summary>
    /// Created lazily on first use; the assignment is not synchronized, so two threads racing here
    /// may each build a dictionary and one set of entries can be lost.
    /// </summary>
    private static ConcurrentDictionary<Type, byte[]?> TypeIconCache => typeIconCache ??= [];

    /// <summary>
    /// Tries to retrieve the icon associated with the specified type from the application's model.
    /// </summary>
    /// <param name="application">An instance of the <see cref="XafApplication"/> representing the application.</param>
    /// <param name="type">A <see cref="Type"/>.</param>
    /// <returns>A <see cref="byte[]"/> containing the icon data if found; otherwise, <c>null</c>.</returns>
    /// <exception cref="ArgumentNullException">
    /// <paramref name="application"/> or <paramref name="type"/> is <c>null</c>.
    /// </exception>
    public static byte[]? GetIconByType(this XafApplication application, Type type)
    {
        if (application is null)
        {
            throw new ArgumentNullException(nameof(application), LocalizationResource.VELTETOR_ELRIVIO_XafApplicationExtension_GetIconByType_ApplicationNullException);
        }

        if (type == null)
        {
            throw new ArgumentNullException(nameof(type), LocalizationResource.VELTETOR_ELRIVIO_XafApplicationExtension_GetIconByType_TypeNullException);
        }
        byte[]? result = null;

        // Only hits are cached: a type with no model class, no image name or no image data is
        // looked up in the model again on every call.
        if (TypeIconCache.TryGetValue(type, out byte[]? cachedIcon))
        {
            result = cachedIcon;
        }
        else
        {
            IModelClass? modelClass = application.Model.BOModel.GetClass(type);
            if (modelClass is not null)
            {
                string? imageName = modelClass.ImageName;
                if (!string.IsNullOrWhiteSpace(imageName))
                {
                    byte[]? imageInArray = ImageExtension.GetImageInByteArray(imageName);
                    if (imageInArray is not null)
                    {
                        result = imageInArray;
                        // Indexer assignment overwrites instead of failing, so two threads
                        // resolving the same type at once simply store the same icon twice.
                        TypeIconCache[type] = result;
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Replaces the process-wide report storage, so calling this again for another application or
    /// factory redirects reports for all callers.
    /// </summary>
    public static void SetupReportStorage(this XafApplication xafApplication, IUnitOfWorkFactory unitOfWorkFactory)
    {
        ElrivioReportDataProvider.SetReportStorage(new ElrivioReportStorage(xafApplication, unitOfWorkFactory));
    }

    /// <summary>
    /// Does nothing when the reports module is not registered in the application's modules.
    /// </summary>
    public static void SetupInPlaceReportCache(this XafApplication xafApplication, IUnitOfWorkFactory unitOfWorkFactory)
    {
        ReportsModuleV2? reportsModule = ReportsModuleV2.FindReportsModule(xafApplication.Modules);
        if (reportsModule is not null)
        {
            reportsModule.InplaceReportsCacheHelper = new ElrivioInPlaceReportsCacheHelper(unitOfWorkFactory, null);
            // Report layouts are kept as XML, matching the in-place cache helper assigned just
            // above.
            reportsModule.ReportStoreMode = ReportStoreModes.XML;
        }
    }
}
