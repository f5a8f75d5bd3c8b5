using System;
using System.Collections.Generic;
using System.Linq;

namespace VELTETOR.Enterprise.Drawing
{
    /// <summary>
    /// Register of thumbnail generators with supported mime types.
    /// </summary>
    public static class ThumbnailGeneratorMimeTypeSupportRegister
    {
        /// <summary>
        /// The field is created lazily without locking, so two threads that first access it at the
        /// same time could each create a separate dictionary.
        /// </summary>
        private static Dictionary<Type, IEnumerable<string>> thumbnailGenerators;
        /// <summary>
        /// Thumbnail generators registry. The key value is generator type and the value are supported mime types.
        /// </summary>
        public static Dictionary<Type, IEnumerable<string>> ThumbnailGenerators
        {
            get
            {
                if(thumbnailGenerators == null)
                {
                    thumbnailGenerators = new Dictionary<Type, IEnumerable<string>>();
                }
                return thumbnailGenerators;
            }
        }

        /// <summary>
        /// Alias for FindGeneratorTypeByMimeType method.
        /// </summary>
        /// <param name="mimeType">The mime type, which should be supported by thumbnail generator.</param>
        /// <returns></returns>
        public static bool IsThumbnailGeneratorRegistered(string mimeType)
        {
            return FindGeneratorTypeByMimeType(mimeType) != null;
        }

        /// <summary>
        /// Finds generator type by supported mime type.
        /// </summary>
        /// <param name="mimeType">The mime type, which should be supported by thumbnail generator.</param>
        /// <returns>Returns generator type which supports the input mime type or null if no generator was found.</returns>
        public static Type FindGeneratorTypeByMimeType(string mimeType)
        {
            Type result = null;
            // Lookups are normalised by trimming and lowercasing, but registered values are
            // compared as they are stored. They must be lowercase and trimmed to match. A null
            // mimeType throws here.
            mimeType = mimeType.Trim().ToLowerInvariant();
            // Dictionary enumeration order is unspecified, so if several generators list the same
            // type, the one returned is not defined.
            foreach (var generator in ThumbnailGenerators.Where(i => i.Value.Contains(mimeType)))
            {
                result = generator.Key;
                break;
            }
            return result;
        }

        /// <summary>
        /// Creates new instance of thumbnail generator, which supports given mime type.
        /// </summary>
        /// <param name="mimeType">The mime type, which should be supported by thumbnail generator.</param>
        /// <returns>Returns new instance of thumbnail generator, which supports given mime type.</returns>
        public static IThumbnailGenerator CreateThumbnailGenerator(string mimeType)
        {
            ArgumentNullException.ThrowIfNull(mimeType, nameof(mimeType));

            // This normalisation is repeated inside FindGeneratorTypeByMimeType, so normalising
            // here again has no effect on the result.
            mimeType = mimeType.Trim().ToLowerInvariant();
            var generatorType = FindGeneratorTypeByMimeType(mimeType);
            if (generatorType != null)
            {
                return CreateThumbnailGenerator(generatorType);
            }
            return null;
        }

        /// <summary>
        /// Creates new instance of thumbnail generator for given type. This method creates instance using Activator class. The input type cannot be null and has to implement IThumbnailGenerator interface.
        /// </summary>
        /// <param name="generatorType">The type of generator for creation.</param>
        /// <returns>Returns thumbnail generator created via Activator. The instance will be the same type as input argument.</returns>
        public static IThumbnailGenerator CreateThumbnailGenerator(Type generatorType)
        {
            ArgumentNullException.ThrowIfNull(generatorType, nameof(generatorType));
            // A type with no public parameterless constructor fails in Activator. A type that does
            // not implement IThumbnailGenerator fails at the cast.
            return (IThumbnailGenerator)Activator.CreateInstance(generatorType);
        }
    }
}
