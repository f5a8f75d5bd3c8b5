/*
 * Evaluates one XPO expression against each object in RelatedObjects and stores the combined text
 * output in Result. EvaluateExpression calls CheckModel first, which throws for an empty list, and
 * only then builds the output. Result therefore stays unchanged until a call succeeds. TargetType
 * is set only through SetTargetType and plays no part in evaluation.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.General;
using VELTETOR.Enterprise.Xaf.Localization;
using DevExpress.ExpressApp.DC;
using VELTETOR.Enterprise.Persistent.Impl.UI;
using VELTETOR.Enterprise.BusinessModelling.Attributes;
using VELTETOR.Utils;
using VELTETOR.Enterprise.Xpo;

namespace VELTETOR.Enterprise.BusinessModelling.DomainComponents;

/// <summary>
/// Represents an evaluation of an Xpo Expression.
/// </summary>
[DomainComponent]
[TypeId("0f9faa3e-7df8-4af5-b596-cabbda080135")]
[RemoveXafView(RemoveViewType.All)]
public class ObjectEvaluation : BaseNonPersistentClass, IDisabledRefreshAction
{
    /// <summary>
    /// Written on the lines above and below each object's caption when more than one object is
    /// evaluated.
    /// </summary>
    public const string SEPARATOR = "------------------------------------------------------------------------------------------";

    private string expression;
    private string result;
    private Type targetType;

    /// <summary>
    /// Gets or sets the expression.
    /// </summary>
    [Size(SizeAttribute.Unlimited), NullValue("")]
    public string Expression
    {
        get { return expression; }
        // SetPropertyValue raises the change notification. Changing the expression does not
        // recompute Result; EvaluateExpression must be called again.
        set { SetPropertyValue(nameof(Expression), ref expression, value); }
    }

    /// <summary>
    /// Gets the result.
    /// </summary>
    [Size(SizeAttribute.Unlimited), NullValue("")]
    public string Result => result;

    /// <summary>
    /// Gest the target type.
    /// </summary>
    [Size(4000)]
    public Type TargetType => targetType;

    /// <summary>
    /// Gets or sets the related objects.
    /// </summary>
    [ MemberDesignTimeVisibility(false) ]
    public List<ElrivioBaseObject> RelatedObjects { get; set; }

    /// <inheritdoc/>
    public ObjectEvaluation(Session session) : base(session)
    {
        // Starts empty, so EvaluateExpression throws until objects are added.
        RelatedObjects = new();
    }

    /// <summary>
    /// Checks whether the expression is applicable to related records and evaluate expression.
    /// </summary>
    public void EvaluateExpression()
    {
        CheckModel();
        result = GetEvaluateResult();
    }

    private string GetEvaluateResult()
    {
        StringBuilder result = new();

        // With one object, the output is only its value. With two, each value is preceded by a
        // separator, the object's caption and another separator, giving two such blocks.
        bool multipleRecords = RelatedObjects.Count > 1;

        foreach (ElrivioBaseObject relObject in RelatedObjects)
        {
            if (multipleRecords)
            {
                result.AppendLine(SEPARATOR);
                result.AppendLine(GetObjectCaption(relObject));
                result.AppendLine(SEPARATOR);
            }
            
            // Each object is evaluated on its own. A null result writes the literal text null, a
            // persistent object is dumped with its members using the session dictionary, and any
            // other value uses ToString.
            object evaluateResult = relObject.Evaluate(Expression);
            if (evaluateResult == null)
            {
                result.AppendLine("null");
                continue;
            }

            ElrivioBaseObject elrivioBaseObject = evaluateResult as ElrivioBaseObject;
            if (elrivioBaseObject != null)
            {
                result.AppendLine(elrivioBaseObject.DumpObjectToString(Session.Dictionary));
                continue;
            }

            result.AppendLine(evaluateResult.ToString());
        }
        return result.ToString();
    }

    private string GetObjectCaption(ElrivioBaseObject obj)
    {
        if (obj == null)
        {
            string message = LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessObjects_ObjectEvaluation_GetObjectCaption_NoObject;

            throw new ArgumentNullException(nameof(obj), message);
        }

        string objCaption = obj.ToString();

        // A blank ToString falls back to the type name joined directly to the key value, so type
        // Order with key 42 gives Order42. A caption without the case-sensitive text Id, on a
        // Guid-identified object, is passed with the Guid into the localized caption template.
        if (string.IsNullOrWhiteSpace(objCaption))
        {
            objCaption = obj.GetType().Name + obj.Session.GetKeyValue(obj);
        }
        else if (!objCaption.Contains("Id") && obj is IGuidIdentifiedObject guid)
        {
            objCaption = string.Format(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessObjects_ObjectEvaluation_GetObjectCaption_Result, objCaption, guid.Guid);
        }
        return objCaption;
    }

    /// <summary>
    /// Checks whether the expression should be applicable to records in <see cref="RelatedObjects"/>.
    /// </summary>
    /// <exception cref="InvalidOperationException"></exception>
    public void CheckModel()
    {
        // An empty list throws with a localized message, which stops EvaluateExpression before
        // Result is changed.
        if (RelatedObjects.Count == 0)
        {
            throw new InvalidOperationException(LocalizationResource.VELTETOR_ELRIVIO_DX_Xaf_Modules_General_BusinessObjects_ObjectEvaluation_CheckModel_NoRecords);
        }
    }

    /// <summary>
    /// Sets the target type.
    /// </summary>
    public void SetTargetType(Type targetType)
    {
        this.targetType = targetType;
    }
}
