using VELTETOR.Enterprise.UI.Alert;

namespace VELTETOR.Enterprise
{
    /// <summary>
    /// Clase de extension que permite mapear y generar AlertMessage por su level
    /// </summary>
    public static class AlertExtension
    {
        /// <summary>
        /// Imagen que se usa para mostrar los mensajes de error
        /// </summary>
        public const string IMAGE_NAME_ERROR = "Alert_Error";

        /// <summary>
        /// Imagen que se usa para mostrar los mensajes de aviso
        /// </summary>
        public const string IMAGE_NAME_WARNING = "Alert_Warning";

        /// <summary>
        /// Imagen que se usa para mostrar los mensajes de informacion
        /// </summary>
        public const string IMAGE_NAME_INFO = "Alert_Info";

        /// <summary>
        /// Imagen que se usa para mostrar los mensajes satisfactorios
        /// </summary>
        public const string IMAGE_NAME_SUCCESS = "Alert_Success";

        /// <summary>
        /// Imagen que se usa para mostrar los mensajes de preguntas
        /// </summary>
        public const string IMAGE_NAME_QUESTION = "Alert_Question";

        /// <summary>
        /// Obtiene el nombre de la imagen correspondiente al nivel de alerta indicado
        /// </summary>
        /// <param name="alertLevel"><see cref="ElrivioAlertLevel"/></param>
        /// <returns></returns>
        public static string GetImageName(this ElrivioAlertLevel alertLevel)
        {
            // Any level without a case falls through to default and returns null, so callers must
            // handle a null image name.
            string strResult = null;
            switch (alertLevel)
            {
                // The returned names are the public constants above. Renaming a constant changes
                // which image callers look up.
                case ElrivioAlertLevel.Error:
                    strResult = AlertExtension.IMAGE_NAME_ERROR;
                    break;
                case ElrivioAlertLevel.Warning:
                    strResult = AlertExtension.IMAGE_NAME_WARNING;
                    break;
                case ElrivioAlertLevel.Information:
                    strResult = AlertExtension.IMAGE_NAME_INFO;
                    break;
                case ElrivioAlertLevel.Success:
                    strResult = AlertExtension.IMAGE_NAME_SUCCESS;
                    break;
                default:
                    break;
            }

            return strResult;
        }
    }
}
