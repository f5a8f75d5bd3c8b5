using System.Reflection;
using System.Text.Json.Nodes;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using VELTETOR.Enterprise.Xaf.Actions;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.UI.Dialogs;
using VELTETOR.Enterprise.Xaf.Win.Localization;
using VELTETOR.Enterprise.Xpo.BusinessModelling.Attributes;

namespace VELTETOR.Enterprise.Xaf.Win.Controllers
{
    public partial class IUserJsonSerializableViewController
    {
        /// <summary>
        /// Loads a file written by the export into an object of the detail view's type, found by its name or new. The
        /// file must hold an object of the view's type (see <see cref="IsValidObjectType"/>); otherwise the user is
        /// told and nothing changes.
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
            // Loading creates objects: the object of the view's type with the file's name and the same values of the
            // type's additional unique properties (as the export writes them) is updated, otherwise a new one is
            // created; the view shows it and its Save stores it.
            string[] uniqueProperties = View.ObjectTypeInfo.Type.GetCustomAttribute<JsonImportAddtionalUniqePropertiesAttribute>()?.Properties ?? [];
            IUserJsonSerializable target = ObjectSpace.GetObjects(View.ObjectTypeInfo.Type, new BinaryOperator(nameof(IUserJsonSerializable.Name), (string)jsonObject["Name"]))
                .Cast<IUserJsonSerializable>().FirstOrDefault(x => uniqueProperties.All(p => (string)x.ToJsonObject()[p] == (string)jsonObject[p]))
                ?? (IUserJsonSerializable)ObjectSpace.CreateObject(View.ObjectTypeInfo.Type);
            target.UpdateByJsonObject(jsonObject);
            View.CurrentObject = target;
        }
    }
}
