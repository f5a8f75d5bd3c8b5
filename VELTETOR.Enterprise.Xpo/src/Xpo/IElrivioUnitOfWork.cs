using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data.Common;
using DevExpress.Data.Filtering;
using DevExpress.Persistent.Validation;
using DevExpress.Xpo;
using VELTETOR.Enterprise.BusinessModelling.PersistentPropertyCalculations;
using VELTETOR.Enterprise.BusinessModelling.Tags;
using VELTETOR.Enterprise.Xpo.Validation;

namespace VELTETOR.Enterprise.Xpo
{
    /// <summary>
    /// Represents an object from which contains custom Elrivio extensions.
    /// </summary>
    public interface IElrivioUnitOfWork : IElrivioSession, IElrivioUnitOfWorkProvider
	{
        /// <summary>
        /// Raised around validation; AfterValidation follows BeforeValidation.
        /// </summary>
        event EventHandler BeforeValidation;
        event EventHandler AfterValidation;
        /// <summary>
        /// Reports the result of each validation run.
        /// </summary>
        event EventHandler<SessionValidatedArgs> RulesValidated;

        /// <summary>
        /// Returns instance of <see cref="ElrivioObjectSpace"/> from current instance.
        /// </summary>
        IElrivioObjectSpace ObjectSpace { get; }

        /// <summary>
        /// Returns DevExpress Xpo UnitOfWork instance.
        /// </summary>
        UnitOfWork UnitOfWork { get; }

		/// <summary>
		/// Prepared metadata of optimized calculations, set internally through
		/// IElrivioUnitOfWorkExecution.
		/// </summary>
		TypePropertyKeyMap OptimizedCalculationsMetadata { get; }

        /// <summary>
        /// Settable, so a unit of work can be given a different tag service.
        /// </summary>
        ITagService TagService { get; set; }

		/// <summary>
		/// Shows whether this unit of work was created by the XAF application.
		/// </summary>
		bool IsCreatedFromTheXafApplication { get; }

        /// <summary>
        /// Obsolete with error set to true, so any use of it fails to compile.
        /// </summary>
        [Obsolete("Use unique validation rule! Or implement ICodeIdentifiedObject in EAP!", true)]
	    bool IsCodeUniquenessValidationEnabled { get; set; }

	    /// <summary>
	    /// Switches the IdOriginal uniqueness check run during validation.
	    /// </summary>
	    bool IsIdOriginalUniquenessValidationEnabled { get; set; }

	    /// <summary>
	    /// Switches the check of string lengths against their columns.
	    /// </summary>
	    bool IsCheckLengthOfStringPropertyValidationEnabled { get; set; }

        /// <summary>
        /// Hidden from IntelliSense; shows whether the session writes to the primary data layer.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		bool IsFromPrimaryDataLayer { get; }

        /// <summary>
        /// Provede klasický UnitOfWork.CommitChanges
        /// </summary>
        void CommitChanges();

        /// <summary>
        /// Returns persistenst objects from the snapshot's version.
        /// </summary>
        ICollection GetObjectsToSave();

        /// <summary>
        /// Returns persistenst objects from the snapshot's version.
        /// </summary>
        ICollection GetObjectsToDelete();

        /// <summary>
        /// Objects changed in this unit of work; the generic overload keeps only those of type T.
        /// </summary>
        IEnumerable<object> GetChangedObjects();

        IEnumerable<T> GetChangedObjects<T>() where T : class;

        /// <summary>
        /// By default validates with model checks and aggregated objects, reporting only results at
        /// Error level or above.
        /// </summary>
        RuleSetValidationResult ValidatePersistentObjectsToSave(string validationContext, bool throwExceptionIfInvalid,
			bool includeCheckModel = true, bool includeAggregatedObjects = true,
            ValidationResultType minimalValidationResultType = ValidationResultType.Error);

        /// <summary>
        /// Validates against a desired target in respect of a validation context. Special processing for aggregated objects is applied. For example, referencing Containers of an Order validates that particular Order, Container validation criteria is included etc. 
        /// </summary>
        /// <param name="targetObjects">Target object to validate against; null and objects, containing no properties with registered rules are allowed.</param>
        /// <param name="validationContext">Validation context: the string the required validation rules should be validated in, or RuleSet.AllContexts.</param>
        /// <param name="includeAggregatedObjects">Whether or not references to other objects from the indicated object should be regarded as aggregations, or ordinary outgoing references.
        ///  Special processing will be applied to aggregated objects; false, if not specified.</param>
        /// <param name="throwExceptionIfInvalid">Whether or not an exception should be thrown for a ValidationResultType.ValidationError during validation.</param>
        /// <param name="includeCheckModel">Whether or not the rules which check a model validity should be regarded while validation.</param>
        /// <returns>A RuleSetValidationResult containing information about the result of validation.</returns>
        /// <exception cref="ValidationException">
        /// Not all of the rules within the specified context/s are satisfied by the target (ValidationResultType.ValidationError).
        /// </exception>
        RuleSetValidationResult ValidateTargetObjects(
            IEnumerable<object> targetObjects, string validationContext, bool throwExceptionIfInvalid = true,
			bool includeAggregatedObjects = true, bool includeCheckModel = true,
            ValidationResultType minimalValidationResultType = ValidationResultType.Error);

        /// <summary>
        /// Validuje objekty, zvalidovány byly již jejich referenční objekty včetně referenční identity. 
        /// K tomuto nedojde na úrovni standardní validace responsivní aplikace. 
        /// Jejich validace proto musí být provedena v této části.
        /// </summary>
        /// <param name="snapshot"></param>
        void ValidateSystemObjectsManipulation(SessionSnapshot snapshot);
    }

	/// <summary>
    /// Internální interface pro <see cref="ElrivioUnitOfWork"/> pro práci s metadanými pro previlegované objekty
    /// </summary>
    internal interface IElrivioUnitOfWorkExecution : IElrivioUnitOfWork
    {
        /// <summary>
        /// Internal members used to drive validation and calculations during a commit.
        /// </summary>
        void SetOptimizedCalculationsMetadata(TypePropertyKeyMap metadata);

        void TriggerSessionValidatedEvent(SessionValidatedArgs args);
        /// <summary>
        /// Raises the validation events; BeforeValidation must come before AfterValidation.
        /// </summary>
        void ExecuteBeforeValidationEvent();
        void ExecuteAfterValidationEvent();

        /// <summary>
        /// Validates the objects in the commit snapshot within the given context.
        /// </summary>
        void ValidatePersistentObjectsOnCommit(SessionSnapshot snapshot, string validationContext);
    }
}
