// Stands in for DevExpress.Persistent.Base (the attributes business classes declare for XAF, MemberNotFoundException,
// ReflectionHelper, Tracing, PasswordCryptographer), written from this project's callers.
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using DevExpress.ExpressApp;

namespace DevExpress.Persistent.Base
{
    /// <summary>The criteria that limits the objects a lookup of the property offers.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DataSourceCriteriaAttribute : Attribute
    {
        public DataSourceCriteriaAttribute(string dataSourceCriteria)
        {
            DataSourceCriteria = dataSourceCriteria;
        }

        public string DataSourceCriteria { get; }
    }

    /// <summary>The property (of type CriteriaOperator) whose value limits the objects a lookup of the property offers.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class DataSourceCriteriaPropertyAttribute : Attribute
    {
        public DataSourceCriteriaPropertyAttribute(string dataSourceCriteriaProperty)
        {
            DataSourceCriteriaProperty = dataSourceCriteriaProperty;
        }

        public string DataSourceCriteriaProperty { get; }
    }

    /// <summary>Shows a byte[] property as an image.</summary>
    [AttributeUsage(AttributeTargets.Property, Inherited = true)]
    public class ImageEditorAttribute : Attribute
    {
        public ImageEditorAttribute()
        {
        }

        public ImageEditorMode ListViewImageEditorMode { get; set; }

        public ImageEditorMode DetailViewImageEditorMode { get; set; }

        public ImageSizeMode ImageSizeMode { get; set; }
    }

    /// <summary>How an image property is edited.</summary>
    public enum ImageEditorMode
    {
        PictureEdit
    }

    /// <summary>The image a class or an enum value is shown with.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Field | AttributeTargets.Enum, Inherited = true)]
    public class ImageNameAttribute : Attribute
    {
        public ImageNameAttribute(string imageName)
        {
            ImageName = imageName;
        }

        public string ImageName { get; }
    }

    /// <summary>Whether a type or member shows in detail views.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInDetailViewAttribute : DevExpress.ExpressApp.Model.ModelExportedBoolValueAttribute
    {
        public VisibleInDetailViewAttribute(bool value)
            : base(value)
        {
            Value = value;
        }

        public new bool Value { get; }
    }

    /// <summary>Whether a type or member shows in list views.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInListViewAttribute : DevExpress.ExpressApp.Model.ModelExportedBoolValueAttribute
    {
        public VisibleInListViewAttribute(bool value)
            : base(value)
        {
            Value = value;
        }

        public new bool Value { get; }
    }

    /// <summary>Whether a type or member shows in lookup list views.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public class VisibleInLookupListViewAttribute : DevExpress.ExpressApp.Model.ModelExportedBoolValueAttribute
    {
        public VisibleInLookupListViewAttribute(bool value)
            : base(value)
        {
            Value = value;
        }

        public new bool Value { get; }
    }

    /// <summary>A member whose value a copy of the object does not take over.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field, Inherited = true)]
    public sealed class NonCloneableAttribute : Attribute
    {
    }

    /// <summary>A member name that the type does not have.</summary>
    [Serializable]
    public class MemberNotFoundException : Exception
    {
        public MemberNotFoundException(Type objectType, string memberName)
            : this(objectType, memberName, $"The member '{memberName}' was not found in the type '{objectType?.FullName}'.")
        {
        }

        public MemberNotFoundException(Type objectType, string memberName, string message)
            : base(message)
        {
            ObjectType = objectType;
            MemberName = memberName;
        }

        public Type ObjectType { get; }

        public string MemberName { get; }
    }

    /// <summary>Reflection helpers over the XAF types info.</summary>
    public static class ReflectionHelper
    {
        /// <summary>Whether the code may read the names and locations of assemblies; the runtime has no code access security to deny it.</summary>
        public static bool HasPermissionToGetAssemblyName => true;

        /// <summary>The text an object is shown with: the value of its type's default member, else its ToString.</summary>
        public static string GetObjectDisplayText(object obj)
        {
            if (obj == null)
            {
                return string.Empty;
            }

            var defaultMember = XafTypesInfo.Instance.FindTypeInfo(obj.GetType())?.DefaultMember;
            if (defaultMember != null)
            {
                var value = defaultMember.GetValue(obj);
                if (value != null)
                {
                    return Convert.ToString(value, CultureInfo.CurrentCulture);
                }
            }

            return obj.ToString();
        }

        /// <summary>Whether an object of <paramref name="typeInfo"/> may be used where <paramref name="baseTypeInfo"/> is expected.</summary>
        public static bool IsTypeAssignableFrom(DevExpress.ExpressApp.DC.ITypeInfo baseTypeInfo, DevExpress.ExpressApp.DC.ITypeInfo typeInfo) =>
            baseTypeInfo != null && typeInfo != null && baseTypeInfo.IsAssignableFrom(typeInfo);

        /// <summary>Throws the InvalidCastException that a <paramref name="type"/> is no <paramref name="expectedType"/>.</summary>
        public static void ThrowInvalidCastException(Type expectedType, Type type) =>
            throw new InvalidCastException($"The type '{type?.FullName}' cannot be cast to '{expectedType?.FullName}'.");
    }

    /// <summary>
    /// The tracing of the framework. Callers write through <see cref="Tracer"/>; an application replaces it with a
    /// subclass that sends the lines where it wants them. The base class writes them to <see cref="System.Diagnostics.Trace"/>.
    /// </summary>
    public class Tracing
    {
        private static Tracing tracer;

        /// <summary>Whether traced messages may hold sensitive data (object keys and the like).</summary>
        public static bool LogSensitiveData { get; set; }

        public static Tracing Tracer
        {
            get => tracer ??= new Tracing();
            set => tracer = value;
        }

        protected static string Format(string text, object[] args)
        {
            if (args == null || args.Length == 0)
            {
                return text;
            }

            try
            {
                return string.Format(CultureInfo.InvariantCulture, text, args);
            }
            catch (FormatException)
            {
                return text + " " + string.Join(", ", args.Select(a => Convert.ToString(a, CultureInfo.InvariantCulture)));
            }
        }

        public virtual void LogText(string text, params object[] args) => System.Diagnostics.Trace.WriteLine(Format(text, args));

        public virtual void LogVerboseText(string text, params object[] args) => System.Diagnostics.Trace.WriteLine(Format(text, args));

        public virtual void LogWarning(string text, params object[] args) => System.Diagnostics.Trace.TraceWarning(Format(text, args));

        public virtual void LogError(string text, params object[] args) => System.Diagnostics.Trace.TraceError(Format(text, args));

        public virtual void LogError(Exception exception) => System.Diagnostics.Trace.TraceError(exception?.ToString());

        public virtual void LogVerboseError(Exception exception) => System.Diagnostics.Trace.TraceError(exception?.ToString());

        /// <summary>Writes a line that starts a part of the log under the given title.</summary>
        public virtual void LogSubSeparator(string text) => System.Diagnostics.Trace.WriteLine("----- " + text + " -----");

        public virtual void LogSetOfStrings(params string[] args) => System.Diagnostics.Trace.WriteLine(string.Join(Environment.NewLine, args ?? Array.Empty<string>()));

        public virtual void LogValue(string valueName, object objectValue) => System.Diagnostics.Trace.WriteLine(valueName + ": " + Convert.ToString(objectValue, CultureInfo.InvariantCulture));

        /// <summary>The exception and its inner exceptions (type, message and stack trace of each) as text.</summary>
        public virtual string FormatExceptionReport(Exception exception)
        {
            var report = new System.Text.StringBuilder();
            for (var current = exception; current != null; current = current.InnerException)
            {
                if (report.Length > 0)
                {
                    report.AppendLine("----- Inner exception -----");
                }

                report.AppendLine(current.GetType().FullName + ": " + current.Message);
                report.AppendLine(current.StackTrace);
            }

            return report.ToString();
        }
    }

    /// <summary>
    /// Hashes and checks the passwords of the security users: PBKDF2 (RFC 2898, SHA-512) with a random salt, the
    /// stored text being "iterations.salt.hash" in Base64. A stored plain SHA-512 hash (Base64) is accepted only while
    /// <see cref="SupportLegacySha512"/> is on.
    /// </summary>
    public static class PasswordCryptographer
    {
        private const int SaltSize = 16;
        private const int HashSize = 64;
        private const int Iterations = 100000;

        /// <summary>Whether new hashes are PBKDF2 hashes; when off, new hashes are plain salted SHA-512.</summary>
        public static bool EnableRfc2898 { get; set; } = true;

        /// <summary>Whether stored plain SHA-512 hashes are still accepted.</summary>
        public static bool SupportLegacySha512 { get; set; } = true;

        public static Func<string, string> HashPasswordDelegate { get; set; } = HashPassword;

        public static Func<string, string, bool> VerifyHashedPasswordDelegate { get; set; } = VerifyHashedPassword;

        public static string HashPassword(string password)
        {
            password ??= string.Empty;
            var salt = new byte[SaltSize];
            using (var random = RandomNumberGenerator.Create())
            {
                random.GetBytes(salt);
            }

            if (!EnableRfc2898)
            {
                return "sha512." + Convert.ToBase64String(salt) + "." + Convert.ToBase64String(Sha512(salt, password));
            }

            return Iterations.ToString(CultureInfo.InvariantCulture) + "." + Convert.ToBase64String(salt) + "." + Convert.ToBase64String(Pbkdf2(password, salt, Iterations));
        }

        public static bool VerifyHashedPassword(string hashedPassword, string password)
        {
            password ??= string.Empty;
            if (string.IsNullOrEmpty(hashedPassword))
            {
                return password.Length == 0;
            }

            var parts = hashedPassword.Split('.');
            try
            {
                if (parts.Length == 3 && parts[0] == "sha512")
                {
                    return FixedTimeEquals(Sha512(Convert.FromBase64String(parts[1]), password), Convert.FromBase64String(parts[2]));
                }

                if (parts.Length == 3 && int.TryParse(parts[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out var iterations))
                {
                    return FixedTimeEquals(Pbkdf2(password, Convert.FromBase64String(parts[1]), iterations), Convert.FromBase64String(parts[2]));
                }

                if (parts.Length == 1 && SupportLegacySha512)
                {
                    return FixedTimeEquals(Sha512(Array.Empty<byte>(), password), Convert.FromBase64String(parts[0]));
                }
            }
            catch (FormatException)
            {
                return false;
            }

            return false;
        }

        private static byte[] Pbkdf2(string password, byte[] salt, int iterations)
        {
            using (var pbkdf2 = new Rfc2898DeriveBytes(password, salt, iterations, HashAlgorithmName.SHA512))
            {
                return pbkdf2.GetBytes(HashSize);
            }
        }

        private static byte[] Sha512(byte[] salt, string password)
        {
            var passwordBytes = System.Text.Encoding.UTF8.GetBytes(password);
            var data = new byte[salt.Length + passwordBytes.Length];
            Buffer.BlockCopy(salt, 0, data, 0, salt.Length);
            Buffer.BlockCopy(passwordBytes, 0, data, salt.Length, passwordBytes.Length);
            using (var sha = SHA512.Create())
            {
                return sha.ComputeHash(data);
            }
        }

        private static bool FixedTimeEquals(byte[] left, byte[] right)
        {
            if (left.Length != right.Length)
            {
                return false;
            }

            var difference = 0;
            for (var i = 0; i < left.Length; i++)
            {
                difference |= left[i] ^ right[i];
            }

            return difference == 0;
        }
    }
}

namespace DevExpress.Persistent.Base.General
{
    /// <summary>A node of a tree of business objects.</summary>
    public interface ITreeNode
    {
        string Name { get; }

        ITreeNode Parent { get; }

        System.ComponentModel.IBindingList Children { get; }
    }
}

namespace DevExpress.Persistent.Base.Security
{
    /// <summary>A user who logs on with a user name and a password.</summary>
    public interface IAuthenticationStandardUser
    {
        string UserName { get; }

        bool ChangePasswordOnFirstLogon { get; set; }

        bool ComparePassword(string password);

        void SetPassword(string password);
    }

    /// <summary>A user the operating system's account (Active Directory) identifies.</summary>
    public interface IAuthenticationActiveDirectoryUser
    {
        string UserName { get; set; }
    }
}
