/*
 * Represents a business type by an integer key, either valid and bound to type metadata or invalid
 * and holding only the key. Instances come from the static Get overloads and GetAll, which all
 * defer to XpoCache.BusinessModelTypeRepository. CreateNew and CreateInvalid are the hidden
 * factories that build them. Equality and hashing use the key alone, so a valid and an invalid
 * instance with the same key compare equal. The image and the translation are looked up lazily and
 * cached per instance, and ToString returns the translation.
 */
using System;
using System.Collections.Generic;
using DevExpress.Xpo.Metadata;
using DevExpress.ExpressApp.Utils;
using DevExpress.Utils.Svg;
using VELTETOR.Utils;
using VELTETOR.Xpo;

namespace VELTETOR.Enterprise.Xpo
{
    public class BusinessModelType : IEquatable<BusinessModelType>, IModelType
    {
        /// <summary>
        /// _image and _imageSearched cache the SVG lookup; the flag keeps a type with no SVG image
        /// from being searched again on every read.
        /// </summary>
        private SvgImage _image;
        private bool _imageSearched;
        /// <summary>
        /// Holds the translation for the language in _cachedLastLanguageCode; asking for another
        /// language replaces both values.
        /// </summary>
        private String _cachedTranslation;
        private String _cachedLastLanguageCode;

        public bool IsValid { get; }
        public int Key { get; }
        public Type SystemType { get; }
        public ElrivioTypeInfo SystemTypeInfo { get; }

        /// <summary>
        /// Invalid form: only Key is set, so SystemType, SystemTypeInfo and ClassInfo stay null and
        /// IsPersistent is false.
        /// </summary>
        private BusinessModelType(int key)
        {
            Key = key;
            IsValid = false;
        }

        /// <summary>
        /// Valid form: throws for a null type info and, by the check used, for a key of zero or
        /// less.
        /// </summary>
        private BusinessModelType(int key, ElrivioTypeInfo typeInfo)
        {
            ElrivioArgumentException.ThrowIfNull(typeInfo, nameof(typeInfo));
            ElrivioArgumentException.ThrowIfLesserOrEqualThan(key, 0, nameof(key));

            Key = key;
            SystemTypeInfo = typeInfo;
            SystemType = typeInfo.Type;
            IsValid = true;
        }

        public bool IsPersistent => SystemTypeInfo?.IsElrivioBaseObject == true;

        public SvgImage Image
        {
            get
            {
                // Runs at most once per valid instance; an invalid one returns null without
                // searching. Example: a type named Invoice looks up BO_Invoice, and if that is not
                // an SVG image, null is kept as the result.
                if (!_imageSearched && IsValid)
                {
                    string imageName = "BO_" + SystemType.Name;
                    ImageInfo imageInfo = ImageLoader.Instance.GetImageInfo(imageName);
                    if (imageInfo.IsSvgImage)
                    {
                        _image = imageInfo.CreateSvgImage();
                    }
                    _imageSearched = true;
                }
                return _image;
            }
        }

        public override bool Equals(object obj)
        {
            var other = obj as BusinessModelType;
            return other != null && other.Key == Key;
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        /// <summary>
        /// A null other gives a null-versus-Key comparison, which is false.
        /// </summary>
        public bool Equals(BusinessModelType other)
        {
            return other?.Key == Key;
        }

        public override String ToString()
        {
            return GetTranslation();
        }


        public static BusinessModelType Get(Type type)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(type, true);
        }

        public static BusinessModelType Get(Type type, bool throwExceptionIfNotFound = true)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(type, throwExceptionIfNotFound);
        }

        public static BusinessModelType Get<T>()
        {
            return XpoCache.BusinessModelTypeRepository.GetType(typeof(T), true);
        }

        public static BusinessModelType Get<T>(bool throwExceptionIfNotFound = true)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(typeof(T), throwExceptionIfNotFound);
        }

        public static BusinessModelType Get(ElrivioTypeInfo type)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(type.Type, true);
        }

        public static BusinessModelType Get(ElrivioTypeInfo type, bool throwExceptionIfNotFound)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(type.Type, throwExceptionIfNotFound);
        }

        public static BusinessModelType Get(DevExpress.ExpressApp.DC.ITypeInfo type)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(type.Type, true);
        }

        public static BusinessModelType Get(DevExpress.ExpressApp.DC.ITypeInfo type, bool throwExceptionIfNotFound)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(type.Type, throwExceptionIfNotFound);
        }

        public static BusinessModelType Get(String fullName)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(fullName, true);
        }

        public static BusinessModelType Get(String fullName, bool throwExceptionIfNotFound)
        {
            return XpoCache.BusinessModelTypeRepository.GetType(fullName, throwExceptionIfNotFound);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static BusinessModelType CreateNew(int key, ElrivioTypeInfo typeInfo)
        {
            return new BusinessModelType(key, typeInfo);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public static BusinessModelType CreateInvalid(int key)
        {
            return new BusinessModelType(key);
        }

        public static IEnumerable<BusinessModelType> GetAll()
        {
            return XpoCache.BusinessModelTypeRepository.GetAll();
        }

        /// <summary>
        /// Example: an invalid type with key 7, where GetFullName yields null, gives
        /// ##VELTETOR_ModelType#INVALID_TYPE|key:7#.
        /// </summary>
        public String ToCriteriaString()
        {
            return $"##VELTETOR_ModelType#{this.GetFullName() ?? ($"INVALID_TYPE|key:{Key}")}#";
        }

        public String GetTranslation()
        {
            return GetTranslation(XpoCache.Localization.LocalLanguageCode);
        }

        public String GetTranslation(String languageCode)
        {
            // Recomputes when nothing is cached or the language differs from the last one. A null
            // from FindTranslation leaves the cache empty, so the next call looks it up again.
            if (_cachedTranslation == null || _cachedLastLanguageCode != languageCode)
            {
                if (IsValid)
                    _cachedTranslation = XpoCache.FindTranslation(SystemType, null, languageCode);
                else
                    _cachedTranslation = $"Invalid type (type does not exist, type key: {Key})";

                _cachedLastLanguageCode = languageCode;
            }
            return _cachedTranslation;
        }

        XPClassInfo IModelType.ClassInfo
        {
            get
            {
                return SystemTypeInfo?.XPClassInfo;
            }
        }
    }
}
