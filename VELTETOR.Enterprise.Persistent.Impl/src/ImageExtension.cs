/*
 * Loads named images through a delegate that must be set on ModelSetup before any call.
 * GetImageInByteArray throws InvalidOperationException when that delegate is missing. Otherwise it
 * returns whatever bytes the delegate yields, possibly null. GetImage turns those bytes into a
 * DXImage through a memory stream.
 */
using DevExpress.Drawing;
using DevExpress.Xpo;
using VELTETOR.Enterprise.Persistent.Impl.Localization;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;
using System.IO;

namespace VELTETOR.Enterprise
{
	public static class ImageExtension
	{
		/// <summary>
		/// EXCEPTION POTENTIALLY THROWN!
		/// </summary>
		/// <param name="imageName"></param>
		/// <returns></returns>
		/// <exception cref="InvalidOperationException"></exception> 
		public static byte[] GetImageInByteArray(string imageName)
		{
			if (ModelSetup.GetImageInByteArrayDelegate == null)
			{
				throw new InvalidOperationException(LocalizationResource.GetImageInByteArrayDelegateIsNull + nameof(ModelSetup.GetImageInByteArrayDelegate));
			}

			byte[] theImage = null;

			if (ModelSetup.GetImageInByteArrayDelegate != null)
			{
				theImage = ModelSetup.GetImageInByteArrayDelegate.Invoke(imageName);
			}

			return theImage;
		}

		public static DXImage GetImage(string imageName)
		{
			DXImage theImage = null;

			// The delegate is invoked twice, once for this null check and again for the stream, so
			// a null result from it gives a null image.
			if (GetImageInByteArray(imageName) != null)
			{
				using (MemoryStream imageStream = new MemoryStream(GetImageInByteArray(imageName)))
				{
					theImage = DXImage.FromStream(imageStream);
				}
			}

			return theImage;
		}

	}
}
