using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.Xaf.Actions.Context;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise
{
    public static class ActionContextExtension
    {
        /// <summary>
        /// Get current object from object space. <br/>
        /// Usefull when trying to use current object in action execution.<br/><br/>
        /// 
        /// Highly recommended to use current <see cref="IElrivioObjectSpace"/> when working with transactions.<br/>
        /// If null - is returned, maybe some other observer/listener or event has erased the object from view or XPO session.<br/>
        /// Do not erase/delete objects in event handlers/listeners of other entities!
        /// Leave the state on the entity until object space is committed. 
        /// </summary>
        /// <param name="context">Action context of <see cref="IElrivioActionContextWithSelection"/> type. Contains current object info.</param>
        /// <param name="objectSpace">Object space to get local transactional instance from.</param>
        /// <returns>Current object, or null if object cannot be found.</returns>
        public static object? GetCurrentObject(this IElrivioActionContextWithSelection context, IElrivioObjectSpace objectSpace)
        {
            // Returns this object space's own instance of the context object, so changes land in
            // the caller's transaction.
            return objectSpace.GetObject(context.CurrentObject);
        }

        /// <summary>
        /// Get current object of provided type from object space. <br/>
        /// Usefull when trying to use current object in action execution.<br/><br/>
        /// 
        /// Highly recommended to use current <see cref="IElrivioObjectSpace"/> when working with transactions.<br/>
        /// If default value is returned, maybe some other observer/listener or event has erased the object from view or XPO session.<br/>
        /// Do not erase/delete objects in event handlers/listeners of other entities!
        /// Leave the state on the entity until object space is committed. 
        /// </summary>
        /// <typeparam name="T">Type of returned object.</typeparam>
        /// <param name="context">Action context of <see cref="IElrivioActionContextWithSelection"/> type. Contains current object info.</param>
        /// <param name="objectSpace">Object space to get local transactional instance from.</param>
        /// <returns>Current object, cast to demanded type, or default value if object cannot be found. Throws if the object is not of demanded type.</returns>
        public static T GetCurrentObject<T>(this IElrivioActionContextWithSelection context, IElrivioObjectSpace objectSpace)
        {
            // A missing object yields default(T). An object of the wrong type throws instead of
            // being skipped.
            object? currentObject = objectSpace.GetObject(context.CurrentObject);

            if (currentObject != null)
                return ElrivioInvalidOperationException.ThrowIfNotType<T>(currentObject, nameof(currentObject));

            return default!;
        }

        /// <summary>
        /// Get selected objects of provided type from object space. <br/>
        /// Usefull when trying to use selected objects in action execution.<br/><br/>
        /// 
        /// Highly recommended to use current <see cref="IElrivioObjectSpace"/> when working with transactions.
        /// Objects array will be empty if object(s) cannot be found in the XPO session. <br/>
        /// Do not erase/delete objects in event handlers/listeners of other entities!
        /// Leave the state on the entity until object space is committed. 
        /// </summary>
        /// <param name="context">Action context of <see cref="IElrivioActionContextWithSelection"/> type. Contains selected objects info.</param>
        /// <param name="objectSpace">Object space to get local transactional instance from.</param>
        /// <returns>List of selected objects, cast to demanded type. Empty list if no objects selected or objects cannot be found in object space or cast is not valid</returns>
        public static IReadOnlyCollection<object> GetSelectedObjects(this IElrivioActionContextWithSelection context, IElrivioObjectSpace objectSpace)
        {
            // A null or empty selection gives an empty shared array, not a new list.
            if (context.SelectedObjects == null || context.SelectedObjects.Count == 0)
                return Array.Empty<object>();

            List<object> result = new List<object>(context.SelectedObjects.Count);

            foreach (object objectToFind in context.SelectedObjects)
            {
                // Objects that this object space cannot find are dropped silently, so the result
                // may be shorter than the selection.
                object? matchingObject = objectSpace.GetObject(objectToFind);

                if (matchingObject != null)
                {
                    result.Add(matchingObject);
                }
            }
            return result;
        }

        /// <summary>
        /// Get selected objects of provided type from object space. <br/>
        /// Usefull when trying to use selected objects in action execution.<br/><br/>
        /// 
        /// Highly recommended to use current <see cref="IElrivioObjectSpace"/> when working with transactions.
        /// Objects array will be empty if object(s) cannot be found in the XPO session or if cast is not valid. <br/>
        /// Do not erase/delete objects in event handlers/listeners of other entities!
        /// Leave the state on the entity until object space is committed. 
        /// </summary>
        /// <typeparam name="T">Type of returned objects.</typeparam>
        /// <param name="context">Action context of <see cref="IElrivioActionContextWithSelection"/> type. Contains selected objects info.</param>
        /// <param name="objectSpace">Object space to get local transactional instance from.</param>
        /// <returns>List of selected objects, cast to demanded type. Empty list if no objects selected or objects cannot be found in object space or cast is not valid</returns>
        public static IReadOnlyCollection<T> GetSelectedObjects<T>(this IElrivioActionContextWithSelection context, IElrivioObjectSpace objectSpace)
            where T: notnull
        {
            if (context.SelectedObjects == null || context.SelectedObjects.Count == 0)
                return Array.Empty<T>();

            // Capacity is the selection count. The result may be smaller, since objects that are
            // not found or not of type T are skipped without any error.
            List<T> result = new List<T>(context.SelectedObjects.Count);

            foreach (object objectToFind in context.SelectedObjects)
            {
                object? matchingObject = objectSpace.GetObject(objectToFind);

                if (matchingObject is T typed)
                {
                    result.Add(typed);
                }
            }
            return result;
        }
    }
}
