using System;

namespace VELTETOR.Enterprise.Xpo.Data.Filtering
{
    public class CriteriaPropertyWrapper
    {
        public ElrivioTypeInfo TypeInfo { get; }
        /// <summary>
        /// Null whenever TypeInfo is null.
        /// </summary>
        public Type Type => TypeInfo?.Type;

        /// <summary>
        /// Имя свойства с точками. Например, FileRef.Name
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// Имя свойства с точками и навигационными коллекциями. Например, ProjectTasks[IsPercentageToWorkingByConfig].TaskWorkItems[Editor.Gt(2)].Editor.PersonOrganization.Name
        /// В результате выполнения PropertyNameWithCollection.Replace("[", string.Empty).Replace("]", string.Empty) получится PropertyName
        /// </summary>
        public string PropertyNameWithCollection { get; set; }

        public CriteriaPropertyWrapper(ElrivioTypeInfo typeInfo, string propertyName, string propertyWithCollection = null)
        {
            TypeInfo = typeInfo;
            PropertyName = propertyName;

            // A null, empty or whitespace path falls back to PropertyName. After construction both
            // names match unless a distinct path was given.
            if (string.IsNullOrWhiteSpace(propertyWithCollection))
            {
                PropertyNameWithCollection = propertyName;
                return;
            }

            PropertyNameWithCollection = propertyWithCollection;
        }
    }
}
