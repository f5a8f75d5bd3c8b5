using System;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.UI.Alert
{
    /// <summary>
    /// A button on an alert: its hint, image and the action run on click.
    /// </summary>
    public class ElrivioAlertButton
    {
        /// <summary>
        /// Text shown for the button.
        /// </summary>
        public string Hint { get; }

        /// <summary>
        /// Name of the button's image; null shows no image.
        /// </summary>
        public string ImageName { get; }

        /// <summary>
        /// Action run when the button is clicked.
        /// </summary>
        public Action Action { get; }

        /// <summary>
        /// Whether the alert closes after the action has run.
        /// </summary>
        public bool CloseFormOnClick { get; }

        public ElrivioAlertButton(string hint, string imageName, Action action, bool closeFormOnClick = true)
        {
            Hint = hint;
            ImageName = imageName;
            Action = action ?? (() => { });
            CloseFormOnClick = closeFormOnClick;
        }

        /// <summary>
        /// Button with the information image.
        /// </summary>
        public static ElrivioAlertButton CreateInfoButton(string hint, Action action, bool closeFormOnClick = true)
        {
            return new ElrivioAlertButton(hint, AlertExtension.IMAGE_NAME_INFO, action, closeFormOnClick);
        }

        /// <summary>
        /// Button with the save image.
        /// </summary>
        public static ElrivioAlertButton CreateSaveButton(string hint, Action action, bool closeFormOnClick = true)
        {
            return new ElrivioAlertButton(hint, "Action_Save", action, closeFormOnClick);
        }

        /// <summary>
        /// Button that opens the folder in the system's file manager.
        /// </summary>
        public static ElrivioAlertButton CreateOpenFolderButton(string folderPath, string hint = "Open folder")
        {
            return new ElrivioAlertButton(hint, "Action_Open_Object", () => ProcessUtils.StartWithShell(folderPath));
        }
    }
}
