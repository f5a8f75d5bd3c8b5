/*
 * Holds one report data source together with the data member name, its member and type info, and
 * the data type actually in effect.
 */
using DevExpress.Persistent.Base.ReportsV2;
using VELTETOR.Enterprise.Xpo;
using System;

namespace VELTETOR.Enterprise.Validation.Reports
{
    public class XtraReportDataSourceInfo
    {
        public DataSourceBase DataSource { get; set; }
        public ElrivioMemberInfo DataMemberInfo { get; set; }
        public ElrivioTypeInfo DataTypeInfo { get; set; }

        public string DataMember { get; set; }
        public Type EffectiveDataType {  get; set; }

    }
}
