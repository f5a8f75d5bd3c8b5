/*
 * Carries one validation run's object space, targets and context to BeforeImmediateValidation
 * subscribers. ValidationContext starts equal to DefaultContext and may be changed, DefaultContext
 * keeps the original value, and Cancel starts false.
 */
using DevExpress.Utils;
using VELTETOR.Enterprise.Xpo;
using System;
using System.Collections.Generic;

namespace VELTETOR.Enterprise.Xaf.Win.Code.Validation
{
   public class ImmediateValidationArgs : EventArgs
   {
      public IElrivioObjectSpace ObjectSpace { get; private set; }

      public ICollection<object> Targets { get; private set; }

      public string ValidationContext { get; set; }

      public string DefaultContext { get; }

      public bool Cancel { get; set; }

      public ImmediateValidationArgs(IElrivioObjectSpace objectSpace, ICollection<object> targets, string defaultContext)
      {
         this.ObjectSpace = objectSpace;
         this.Targets = targets;
         this.Cancel = false;
         this.DefaultContext = defaultContext;
         this.ValidationContext = defaultContext;
      }
   }
}
