/*
 * Maps a validation result type to an image from the shared ImageLoader, caching the image per
 * result type so repeated lookups skip the loader. FindImage resolves the name through
 * GetValidationImageName and stores whatever the loader returns.
 */
using System.Collections.Generic;
using DevExpress.ExpressApp.Utils;
using DevExpress.Persistent.Validation;

namespace VELTETOR.Enterprise.Xaf.Code;

public static class ValidationImageHelper
{
	private static readonly object _lock = new object();
		
	private static Dictionary<ValidationResultType, ImageInfo> CachedValidationImages { get; set; }

	public static ImageInfo FindImage(ValidationResultType validationResultType)
	{
		// Created lazily; every read and write of the cache happens under the lock.
		lock (_lock)
		{
			if (CachedValidationImages == null) CachedValidationImages = new Dictionary<ValidationResultType, ImageInfo>();

			if (!CachedValidationImages.TryGetValue(validationResultType, out ImageInfo image))
			{
				string imageName = GetValidationImageName(validationResultType);
				// The loader is called while the lock is held, so concurrent callers for any type
				// wait until this load finishes.
				image = ImageLoader.Instance.GetImageInfo(imageName);
				CachedValidationImages[validationResultType] = image;
			}
			return image;
		}
	}

	private static string GetValidationImageName(ValidationResultType resultType)
	{
		// Error, Warning and Information have fixed image names.
		if (resultType == ValidationResultType.Error) {
			return "State_Validation_Invalid";
		}
		if (resultType == ValidationResultType.Warning) {
			return "State_Validation_Warning";
		}
		if (resultType == ValidationResultType.Information) {
			return "State_Validation_Information";
		}
		// Other result types use their enum name as the image name.
		return resultType.ToString();
	}
}
