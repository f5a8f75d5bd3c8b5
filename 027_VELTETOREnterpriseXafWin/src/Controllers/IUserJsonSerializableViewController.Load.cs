using System.Text.Json.Nodes;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Win.Localization;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public partial class IUserJsonSerializableViewController
    {
        /// <summary>
        /// Loads a file written by the export into the object of the detail view. The file must hold an object of the
        /// view's type (see <see cref="IsValidObjectType"/>); otherwise the user is told and nothing changes.
        /// </summary>
        void LoadStoredObjectFromFileActionOnExecute(SimpleExecuteContext context)
        {
            using var openFileDialog = Application.CreateOpenFileDialog();
            openFileDialog.Filter = "json files (*.json)|*.json|All files (*.*)|*.*";
            if (openFileDialog.ShowDialog() != GeneralDialogResult.OK)
            {
                return;
            }
            JsonObject jsonObject = LoadJsonObjectFromFile(openFileDialog.FileName);
            string objectType = (string)jsonObject["ObjectType"];
            if (!IsValidObjectType(objectType))
            {
                throw new UserFriendlyException(String.Format(LocalizationResource.TheFile0HoldsNoObjectOfThisType, openFileDialog.FileName));
            }
            ((IUserJsonSerializable)View.CurrentObject).UpdateByJsonObject(jsonObject);
        }
    }
}
