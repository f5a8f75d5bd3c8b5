/*
 * Data holder pairing a criteria string and a message with a target business model type.
 */
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.Xaf.Win.Actions
{
    public class ActionRule
    {
        public int Id { get; set; }
        public string Criteria { get; set; }
        public string Message { get; set; }
        public BusinessModelType TargetObjectType { get; set; }
    }
}
