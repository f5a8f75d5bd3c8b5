/*
 * Collects validation errors for one application object and turns them into a status and a
 * plain-text report. Errors are stored through the internal Add methods, and each of those sets a
 * flag so that the next read of Result calls CalculateValidationResult again and caches the value.
 * Derived classes supply the caption, name, target type and system flag used in the text. They can
 * override the calculation and the error writing to fold in child results. WriteAdditionalResults
 * and CalculateValidationResultFromCollections help them do that.
 */
using DevExpress.Xpo.DB.Helpers;
using VELTETOR.Enterprise.Persistent.Impl.BusinessModelling.UI;
using VELTETOR.Enterprise.Validation.Errors;
using System;using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace VELTETOR.Enterprise.Validation.Results
{
    public abstract class ApplicationValidationResult
    {
        /// <summary>
        /// Cached status, refreshed only by the Result getter when IsResultUpdateRequested is set.
        /// </summary>
        private ValidationResult result;

        protected abstract string ObjectCaption { get; }
        protected abstract string ObjectName { get; }
        protected virtual string TargetType { get; }
        public virtual Boolean? IsSystemObject { get; }

        public string Id { get; protected set; }
        /// <summary>
        /// Recomputes lazily: the flag is cleared after each recalculation, so repeated reads reuse
        /// the cached value until another error or child result is added.
        /// </summary>
        public ValidationResult Result
        {
            get
            {
                if (this.IsResultUpdateRequested)
                {
                    this.result = this.CalculateValidationResult();
                    this.IsResultUpdateRequested = false;
                }
                return this.result;
            }
        }

        public IReadOnlyCollection<ApplicationValidationError> Errors => this.ErrorsInternal;

        /// <summary>
        /// A HashSet, so adding the same error instance twice keeps one entry and it is numbered
        /// once in the text.
        /// </summary>
        private HashSet<ApplicationValidationError> ErrorsInternal { get; }

        /// <summary>
        /// Set by AfterAdd and by derived classes when their child results change; cleared only
        /// inside the Result getter.
        /// </summary>
        protected bool IsResultUpdateRequested { get; set; }

        /// <summary>
        /// A null, empty or whitespace id becomes "None". This keeps Id and ToString usable even
        /// when a derived constructor passes null before it throws.
        /// </summary>
        internal ApplicationValidationResult(string id)
        {
            if (string.IsNullOrWhiteSpace(id))
            {
                id = "None";
            }
            this.Id = id;
            this.ErrorsInternal = new HashSet<ApplicationValidationError>();
        }

        /// <summary>
        /// Returns one line for a valid object, for example "Valid - Report: Sales". Otherwise it
        /// returns a multi-line block: identification, Id, optional target type and system flag,
        /// then numbered errors and any child sections.
        /// </summary>
        public string ToPlainText(bool includeValidIdentificator = true)
        {
            var identification = this.ComposeIdentification(this.Result, includeValidIdentificator);
            if (this.Result != ValidationResult.Valid)
            {
                var builder = new StringBuilder();
                builder.AppendLine(identification);
                builder.AppendLine($"Id: {this.Id}");
                // The target type and system lines are written only when a derived class provides
                // them, so a class without overrides prints only identification and Id.
                if(!string.IsNullOrWhiteSpace(this.TargetType))
                {
                    builder.AppendLine($"Target Type: {this.TargetType}");
                }
                if(this.IsSystemObject != null)
                {
                    builder.AppendLine($"Is System Object: {this.IsSystemObject.Value}");
                }
                return this.ToPLainTextWithoutIdentification(builder).ToString();
            }
            else
            {
                identification = $"Valid - {identification}";
                return identification;
            }
        }

        /// <summary>
        /// Falls back to the caption alone when there is no name, as for the application model or
        /// model rules that return null.
        /// </summary>
        private string ComposeIdentification(ValidationResult result, bool includeValidIdentificator)
        {
            if(string.IsNullOrWhiteSpace(this.ObjectName))
            {
                return this.ObjectCaption;
            }
            
            return $"{this.ObjectCaption}: {this.ObjectName}";
        }

        /// <summary>
        /// Writes only the error lines, not the header, which is why child results printed through
        /// WriteAdditionalResults appear without their own identification.
        /// </summary>
        protected StringBuilder ToPLainTextWithoutIdentification(StringBuilder builder)
        {
            this.WriteErrorText(builder);
            return builder;
        }

        /// <summary>
        /// Numbers errors from 1 in the HashSet's enumeration order; ElementAt walks the set again
        /// for each index.
        /// </summary>
        protected virtual void WriteErrorText(StringBuilder builder)
        {
            for (int i = 0; i < this.Errors.Count; i++)
            {
                builder.AppendLine($"ERROR {i + 1}: {this.Errors.ElementAt(i).ToPlainText()}");
            }
        }


        /// <summary>
        /// No errors gives Valid. Errors where at least one is fatal give Invalid. Errors that are
        /// all non-fatal give Faulted. For example, two non-fatal errors give Faulted, and adding
        /// one fatal error changes it to Invalid.
        /// </summary>
        protected virtual ValidationResult CalculateValidationResult()
        {
            ValidationResult result = ValidationResult.Valid;
            if (this.Errors.Count > 0)
            {
                var fatalErrors = this.Errors.Any(x => x.IsFatalError);
                if (fatalErrors)
                {
                    result = ValidationResult.Invalid;
                }
                else
                {
                    result = ValidationResult.Faulted;
                }
            }
            return result;
        }

        /// <summary>
        /// Writes the caption heading once, before the first child whose Result compares above
        /// Valid. If no child qualifies, nothing is written, not even the blank line.
        /// </summary>
        protected void WriteAdditionalResults(string caption, IEnumerable<ApplicationValidationResult> results, StringBuilder builder)
        {
            bool newLineWritten = false;
            foreach (var subResult in results.Where(x=>x.Result > ValidationResult.Valid))
            {
                if (!newLineWritten)
                {
                    builder.AppendLine();
                    builder.AppendLine($"{caption}:");
                    newLineWritten = true;
                }
                subResult.ToPLainTextWithoutIdentification(builder);
            }
        }

        /// <summary>
        /// Keeps the original when it is already Invalid; otherwise it takes the highest value
        /// among the original and every child Result. For example, original Faulted with children
        /// [Valid, Invalid] gives Invalid.
        /// </summary>
        protected ValidationResult CalculateValidationResultFromCollections(ValidationResult originalResult, params IEnumerable<ApplicationValidationResult>[] resultsParams)
        {
            var result = originalResult;
            if (result != ValidationResult.Invalid && resultsParams != null)
            {
                var results = new List<ValidationResult>();
                results.Add(originalResult);
                foreach (var resultCollection in resultsParams)
                {
                    results.AddRange(resultCollection.Select(x => x.Result));
                }
                result = results.Max();

            }
            return result;
        }

        /// <summary>
        /// Each Add method follows one pattern: create the error, store it, then call AfterAdd so
        /// the cached Result is recalculated on the next read.
        /// </summary>
        internal MissingXmlNodeError AddErrorMissingXmlNode(string xmlNodeName)
        {
            var error = new MissingXmlNodeError(xmlNodeName);
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        internal MissingJsonNodeError AddErrorMissingJsonNode(string jsonNodeName)
        {
            var error = new MissingJsonNodeError(jsonNodeName);
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        internal MissingXmlDocumentElementError AddMissingDocumentError(string documentElementName)
        {
            var error = new MissingXmlDocumentElementError(documentElementName);
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        internal NullPropertyError AddNullPropertyError(string propertyName, bool isFatal = true)
        {
            var error = new NullPropertyError(propertyName, isFatal);
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        internal TypeNotFoundError AddTypeNotFoundError(string targetType, string propertyName)
        {
            var error = new TypeNotFoundError(targetType, propertyName);
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        internal InvalidCriteriaError AddInvalidCriteriaError(string propertyName, string criteria, Exception exception = null)
        {
            var error = new InvalidCriteriaError(propertyName, criteria, exception);
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        /// <summary>
        /// Fatality is assigned after construction here, while NullPropertyError receives it
        /// through its constructor.
        /// </summary>
        internal PropertyNotFoundError AddPropertyNotFoundError(Type targetType, string propertyName, bool isFatal = true)
        {
            var error = new PropertyNotFoundError(targetType, propertyName);
            error.IsFatalError = isFatal;
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        internal InvalidPropertyEditorTypeError AddInvalidPropertyEditorType(string propertyName, string propertyEditor, bool isFatal = true)
        {
            var error = new InvalidPropertyEditorTypeError(propertyName, propertyEditor);
            error.IsFatalError = isFatal;
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        internal CustomMessageError AddCustomMessageError(string customMessage, bool isFatal = true, Exception exception = null)
        {
            var error = new CustomMessageError(customMessage, exception);
            error.IsFatalError = isFatal;
            this.ErrorsInternal.Add(error);
            this.AfterAdd(error);
            return error;
        }

        private void AfterAdd(ApplicationValidationError error)
        {
            this.IsResultUpdateRequested = true;
        }

        /// <summary>
        /// Reading Result here can trigger a recalculation if errors were added since the last
        /// read.
        /// </summary>
        public override string ToString()
        {
            return $"{this.Result}: {this.ObjectCaption} ({this.Id})";
        }
    }
}
