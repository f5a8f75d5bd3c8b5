/*
 * Base for view-bound immediate validation. The constructor captures the view's object space, and
 * a derived constructor must then call ConstructorCompleted to compute IsEnabled. The internal
 * Handle* methods forward view lifecycle events to the abstract hooks, and IsValidationRegistered
 * pairs activation with deactivation. Validate uses IsValidating to block re-entry, so a call made
 * while ValidateInternal is running returns without doing anything. Deactivation clears
 * ObjectSpace, so a later activation on the same instance skips its hook.
 */
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Editors;
using DevExpress.Persistent.Base;
using DevExpress.Xpo.Metadata;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Utils;
using System;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Validation
{
   public abstract class ImmediateValidation
   {
      protected static readonly int DetailViewValidationIndex = -100;
      protected static readonly int ListViewValidationIndex = -90;

      /// <summary>
      /// Raised before the immediate validation starts, allowing subscribers to cancel validation.
      /// </summary>
      public event EventHandler<ImmediateValidationArgs> BeforeImmediateValidation;


      public IElrivioObjectSpace ObjectSpace { get; protected set; }

      public bool IsEnabled { get; protected set; }

      protected bool IsValidating { get; private set; }
      /// <summary>
      /// Set by controls-created or activation and cleared by deactivation, so
      /// HandleOnDeactivatedInternal runs at most once per registration.
      /// </summary>
      private bool IsValidationRegistered { get; set; }

      public ImmediateValidation(View view)
      {
         ElrivioArgumentException.ThrowIfNull(view, nameof(view));
         ElrivioArgumentException.ThrowIfNull(view.ObjectSpace, "view.ObjectSpace");

         // If the object space is not an IElrivioObjectSpace, this becomes null and validation stays
         // disabled.
         ObjectSpace = view.ObjectSpace as IElrivioObjectSpace;
      }

      /// <summary>
      /// Derived constructors call this after setting their own fields, because a virtual call from
      /// the base constructor would run before those fields are assigned; a null ObjectSpace forces
      /// IsEnabled to false without asking the hook.
      /// </summary>
      protected void ConstructorCompleted()
      {
         if (ObjectSpace == null)
         {
            IsEnabled = false;
         }
         else
         {
            IsEnabled = CheckIfViewIsForImmediateValidation();
         }
      }

      public void Validate(string validationContext = "Save")
      {
         if (!IsValidating)
         {
            try
            {
               // The finally block resets the flag even when ValidateInternal throws, so one
               // failed run does not block every later Validate call.
               IsValidating = true;
               ValidateInternal(validationContext);
            }
            finally
            {
               IsValidating = false;
            }
         }
      }

      internal void HandleOnControlsCreatedEvent()
      {
         HandleOnControlsCreatedInternal();
         // The flag is set only after the hook returns, so if the hook throws, deactivation skips
         // its cleanup.
         IsValidationRegistered = true;
      }



      internal void HandleOnActivatedEvent()
      {
         // Marked as registered even when ObjectSpace is null and the hook is skipped, so
         // deactivation still calls HandleOnDeactivatedInternal.
         IsValidationRegistered = true;
         if (ObjectSpace != null)
         {
            HandleOnActivatedEventInternal();
         }
      }

      internal void HandleOnDeactivatedEvent()
      {
         if (IsValidationRegistered)
         {
            HandleOnDeactivatedInternal();
         }

         IsValidationRegistered = false;
         ObjectSpace = null;
      }

      protected abstract bool CheckIfViewIsForImmediateValidation();
      protected abstract void HandleOnControlsCreatedInternal();
      protected abstract void HandleOnDeactivatedInternal();
      protected abstract void HandleOnActivatedEventInternal();
      protected abstract void ValidateInternal(string validationContext);
      /// <summary>
      /// Every subscriber receives the same args instance, so changes it makes to Cancel or
      /// ValidationContext are visible afterwards to the code that raised the event.
      /// </summary>
      protected void OnBeforeImmediateValidation(ImmediateValidationArgs args)
      {
         BeforeImmediateValidation?.Invoke(this, args);
      }
   }
}
