/*
 * Carries one enum field's reflection data together with an image name and a has-image flag that
 * whoever receives the object can set; FielName reads the field's Name.
 */
using System;
using System.Reflection;

namespace VELTETOR.Enterprise.Xaf.BusinessObjects {
    public class CustomHasEnumImageArgs {
        public Type EnumType { get; }
        public FieldInfo FielInfo { get; }
        public string FielName { get {
                return FielInfo.Name; }}
        public string ImageName { get; set; }
        public bool HasImage { get; set; }

        public CustomHasEnumImageArgs(Type enumType, FieldInfo fielInfo) {
            FielInfo = fielInfo;
            EnumType = enumType;
        }
    }
}
