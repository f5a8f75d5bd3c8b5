using System;
using System.Collections.Generic;
using VELTETOR.Enterprise.BusinessModelling.ObjectLocking;
using VELTETOR.Utils;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Расширения для объекта <see cref="DeleteDisabledReason"/>
    /// </summary>
    public static class DeleteDisabledReasonExtension
    {
        /// <summary>
        /// Создание <see cref="DeleteDisabledReason"/>.
        /// </summary>
        /// <param name="sourceObject">Объект, который является источником блокировки.</param>
        /// <param name="reasonTemplate">Шаблон сообщения - описание причины блокировки.</param>
        /// <param name="reasonTemplateArgs">Ассоциированные параметры сообщения.</param>
        /// <returns>Объект-причина блокировки.</returns>
        public static DeleteDisabledReason CreateDeleteDisabledReason(this IGuidIdentifiedObject sourceObject,
            string reasonTemplate, params object[] reasonTemplateArgs)
        {
            if (sourceObject == null)
            {
                throw new ArgumentNullException(nameof(sourceObject),
                    "Argument 'sourceObject' of the 'DeleteDisabledReasonExtension.CreateDeleteDisabledReason' method can not be NULL.");
            }

            // string.Format throws FormatException when the template names an index beyond the
            // supplied arguments; a null template throws ArgumentNullException.
            string reason = string.Format(reasonTemplate, reasonTemplateArgs);
            // Formatting happens first, so both overloads build the reason object the same way
            // from a finished message.
            return CreateDeleteDisabledReason(sourceObject, reason);
        }

        /// <summary>
        /// Создание <see cref="DeleteDisabledReason"/>.
        /// </summary>
        /// <param name="sourceObject">Объект, который является источником блокировки.</param>
        /// <param name="reason">Описание причины блокировки.</param>
        /// <returns>Объект-причина блокировки.</returns>
        public static DeleteDisabledReason CreateDeleteDisabledReason(this IGuidIdentifiedObject sourceObject, string reason)
        {
            if (sourceObject == null)
            {
                throw new ArgumentNullException(nameof(sourceObject),
                    "Argument 'sourceObject' of the 'DeleteDisabledReasonExtension.CreateDeleteDisabledReason' method can not be NULL.");
            }

            // Only the source object is checked here; a null reason is passed on to the
            // DeleteDisabledReason constructor as it is.
            return new DeleteDisabledReason(reason, sourceObject);
        }

        /// <summary>
        /// Добавление добавление всех существующих <see cref="DeleteDisabledReason"/>.
        /// </summary>
        /// <param name="deleteDisabledReasonList">Список, в который будет произведено добавление.</param>
        /// <param name="sourceObject">Объект для проверки.</param>
        public static void AddDeleteDisabledReasons(this ICollection<DeleteDisabledReason> deleteDisabledReasonList, IBaseObjectDeleteDisabled sourceObject)
        {
            if (deleteDisabledReasonList == null)
            {
                throw new ArgumentNullException(nameof(deleteDisabledReasonList), "Argument 'deleteDisabledReasonList' of the 'DeleteDisabledReasonExtension.AddDeleteDisabledReason' method can not be NULL.");
            }

            if (sourceObject == null)
            {
                throw new ArgumentNullException(nameof(sourceObject), "Argument 'sourceObject' of the 'DeleteDisabledReasonExtension.AddDeleteDisabledReason' method can not be NULL.");
            }

            // A null or deleted ElrivioBaseObject adds nothing, so a record already being removed does
            // not hold up its own deletion or its parent's.
            if (sourceObject is ElrivioBaseObject elrivioBaseObject && elrivioBaseObject.IsNullOrDeleted())
            {
                return;
            }

            // Appends to the caller's collection rather than replacing it, so reasons from several
            // sources can be gathered into one list.
            deleteDisabledReasonList.AddRange(sourceObject.GetDeleteDisabledReasons());
        }

		/// <summary>
		/// Добавление причины в <paramref name="deleteDisabledReasonList">список причин</paramref>.
		/// </summary>
		/// <param name="deleteDisabledReasonList">Список, в которых будет произведено добавление.</param>
		/// <param name="sourceObject">Объект-источник блокировки, информация о котором будет добавлена к причине.</param>
		/// <param name="reason">Описание причины блокировки объекта</param>
		public static void AddDeleteDisabledReason(this ICollection<DeleteDisabledReason> deleteDisabledReasonList, IGuidIdentifiedObject sourceObject, string reason)
		{
			 if (deleteDisabledReasonList == null)
            {
                throw new ArgumentNullException(nameof(deleteDisabledReasonList), "Argument 'deleteDisabledReasonList' of the 'DeleteDisabledReasonExtension.AddReason' method can not be NULL.");
            }

			// A null source object is not checked here; it is rejected by
			// CreateDeleteDisabledReason with ArgumentNullException.
			DeleteDisabledReason deleteDisabledReason = sourceObject.CreateDeleteDisabledReason(reason);
            deleteDisabledReasonList.Add(deleteDisabledReason);
		}

		/// <summary>
		/// Добавление причины в <paramref name="deleteDisabledReasonList">список причин</paramref>.
		/// </summary>
		/// <param name="deleteDisabledReasonList">Список, в которых будет произведено добавление.</param>
		/// <param name="sourceObject">Объект-источник блокировки, информация о котором будет добавлена к причине.</param>
		/// <param name="reasonTemplate">Шаблон описания причины блокировки объекта</param>
		/// <param name="reasonTemplateArgs">Ассоциированные параметры к сообщению</param>
        public static void AddDeleteDisabledReason(this ICollection<DeleteDisabledReason> deleteDisabledReasonList, IGuidIdentifiedObject sourceObject,
            string reasonTemplate, params object[] reasonTemplateArgs)
		{
			 if (deleteDisabledReasonList == null)
            {
                throw new ArgumentNullException(nameof(deleteDisabledReasonList), "Argument 'deleteDisabledReasonList' of the 'DeleteDisabledReasonExtension.AddReason' method can not be NULL.");
            }

            // Same order as the single-reason overload: the template is formatted before the
            // reason is added, so a bad template leaves the list unchanged.
            DeleteDisabledReason deleteDisabledReason = sourceObject.CreateDeleteDisabledReason(reasonTemplate, reasonTemplateArgs);
            deleteDisabledReasonList.Add(deleteDisabledReason);
		}
    }
}
