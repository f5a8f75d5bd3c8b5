using System;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.DC;
using DevExpress.ExpressApp.Xpo;
using System.Linq;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Extension methods for DevExpress ObjectSpace class.
    /// </summary>
    public static class ElrivioObjectSpaceExtension
    {
        /// <summary>
        /// Returns an IElrivioUnitOfWork instance for the XPObjectSpace object or one of its nested objects. The ObjectSpace should be a XPObjectSpace type.
        /// </summary>
        /// <param name="view">A source DevExpress.ExpressApp.View.</param>
        /// <exception cref="System.ArgumentNullException">The view argument is nullable</exception>
        /// <exception cref="System.ArgumentNullException">The view value is not specified.</exception>
        /// <exception cref="System.NotSupportedException">The ObjectSpace type is not XPObjectSpace type.</exception>
        /// <returns>An IElrivioUnitOfWork object.</returns>
        public static IElrivioUnitOfWork GetUnitOfWork(this DevExpress.ExpressApp.View view)
        {
            ArgumentNullException.ThrowIfNull(view, nameof(view));
            return GetUnitOfWork(view.ObjectSpace);
        }

        /// <summary>
        /// Returns an IElrivioUnitOfWork instance for the XPObjectSpace object or one of its nested objects. The ObjectSpace should be a XPObjectSpace type.
        /// </summary>
        /// <param name="objectSpace">A source Object Space.</param>
        /// <exception cref="System.ArgumentNullException">The objectSpace argument is nullable</exception>
        /// <exception cref="System.ArgumentNullException">The objectSpace value is not specified.</exception>
        /// <exception cref="System.NotSupportedException">The ObjectSpace type is not XPObjectSpace type.</exception>
        /// <returns>An IElrivioUnitOfWork object.</returns>
        public static IElrivioUnitOfWork GetUnitOfWork(this IObjectSpace objectSpace)
        {
            ArgumentNullException.ThrowIfNull(objectSpace, nameof(objectSpace));

            // An object space that carries its own unit of work is used as is, before any nested
            // lookup.
            if (objectSpace is IElrivioObjectSpace)
                return ((IElrivioObjectSpace)objectSpace).ElrivioUnitOfWork;
            // A non-persistent object space has no session of its own, so the first additional
            // object space that carries a unit of work is used instead.
            if (objectSpace is NonPersistentObjectSpace nonSpace)
            {
                // Only the first matching additional space counts; any further ones are ignored.
                IElrivioObjectSpace firstOrDefault = nonSpace.AdditionalObjectSpaces.OfType<IElrivioObjectSpace>().FirstOrDefault();
                if (firstOrDefault != null)
                    return firstOrDefault.ElrivioUnitOfWork;
            }

            // Reached when neither the space itself nor any of its additional spaces supplies a
            // unit of work.
            throw new NotSupportedException(String.Format(
                "The GetSession method is only supported on ObjectSpace type {0}. However, the ObjectSpace specified is: {1}.",
                typeof(XPObjectSpace).FullName, objectSpace.GetType().FullName));
        }
    }
}
