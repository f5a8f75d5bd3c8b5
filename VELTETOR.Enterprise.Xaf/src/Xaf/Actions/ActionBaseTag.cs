/*
 * Holds per-action enablement rules and cached visibility flags. ActionBaseTag pairs an ActionBase
 * with its own ActionCriteria. That class keeps two separate rule sets: internal rules added
 * through Register and user rules added through RegisterUserRule. Each set is a map from a
 * criteria key to a disabled message, plus an AND-chain of the operators passed in. After every
 * change UpdateCriteria combines both chains into Criteria and its string form, so readers always
 * see the current result. ActionInfo records where an action is visible and whether those flags
 * have been loaded.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using DevExpress.ExpressApp.Actions;

namespace VELTETOR.Enterprise.Xaf.Actions
{
    public class ActionBaseTag
    {
        public ActionBase Action { get; }
        /// <summary>
        /// Created together with the tag, so every tag has a non-null criteria object before any
        /// rule is registered.
        /// </summary>
        public ActionCriteria ActionCriteria { get; }  = new ActionCriteria();

        public ActionBaseTag(ActionBase action)
        {
            Action = action;
        }
    }


    public class ActionCriteria
    {
        #region Fields

        /// <summary>
        /// AND-chain of every operator passed to Register; it stays null until the first
        /// registration.
        /// </summary>
        private CriteriaOperator registeredRulesCriteria;
        private CriteriaOperator registeredUserRulesCriteria;

        private string registeredRulesCriteriaInString;
        private string registeredUserRulesCriteriaInString;

        /// <summary>
        /// Maps a criteria key to its disabled message. It is allocated lazily on the first
        /// Register, so null means no internal rule was ever added.
        /// </summary>
        private Dictionary<string, string> registeredRules;
        private Dictionary<string, string> registeredUserRules;

        #endregion

        #region Properties

        /// <summary>
        /// Counts keys, not operators, so a key registered twice counts once.
        /// </summary>
        public int RuleCount => (registeredRules?.Count ?? 0) + (registeredUserRules?.Count ?? 0);

        public CriteriaOperator Criteria { get; private set; }

        public string CriteriaInString { get; private set; }

        #endregion

        #region Methods

        /// <summary>
        /// Internal constructor; instances are created by ActionBaseTag.
        /// </summary>
        internal ActionCriteria() { }

        /// <summary>
        /// Checks only the internal rules, so a key present only as a user rule returns false.
        /// </summary>
        internal bool HasRegisteredCriteria(string criteria)
        {
            return registeredRules?.ContainsKey(criteria) ?? false;
        }

        /// <summary>
        /// Registering an existing key again replaces its message but still ANDs the new operator
        /// onto the chain. The chain can therefore hold more terms than RuleCount reports.
        /// </summary>
        internal void Register(string criteria, string disabledMessage, CriteriaOperator criteriaOperator)
        {
            if (registeredRules == null) registeredRules = new Dictionary<string, string>(2);
            registeredRules[criteria] = disabledMessage;
            if (registeredRulesCriteria == null)
            {
                registeredRulesCriteria = criteriaOperator;
            }
            else
            {
                registeredRulesCriteria = CriteriaOperator.And(registeredRulesCriteria, criteriaOperator);
            }
            // The string form of the internal chain is refreshed here, before UpdateCriteria
            // rebuilds the combined Criteria.
            registeredRulesCriteriaInString = registeredRulesCriteria.ToString();
            UpdateCriteria();
        }

        /// <summary>
        /// The attribute hides this method from IntelliSense. It otherwise mirrors Register, but
        /// for the user rule set, which ClearUserRules can drop on its own.
        /// </summary>
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void RegisterUserRule(string criteria, string disabledMessage, CriteriaOperator criteriaOperator)
        {
            if (registeredUserRules == null) registeredUserRules = new Dictionary<string, string>(2);
            registeredUserRules[criteria] = disabledMessage;
            if (registeredUserRulesCriteria == null)
            {
                registeredUserRulesCriteria = criteriaOperator;
            }
            else
            {
                registeredUserRulesCriteria = CriteriaOperator.And(registeredUserRulesCriteria, criteriaOperator);
            }
            registeredUserRulesCriteriaInString = registeredUserRulesCriteria.ToString();
            UpdateCriteria();
        }

        /// <summary>
        /// When both sets exist, the internal rules come first in the AND. With neither set,
        /// Criteria and CriteriaInString both become null.
        /// </summary>
        public void UpdateCriteria()
        {
            if (registeredRulesCriteria != null)
            {
                if (registeredUserRulesCriteria != null)
                {
                    Criteria = CriteriaOperator.And(registeredRulesCriteria, registeredUserRulesCriteria);
                }
                else
                {
                    Criteria = registeredRulesCriteria;
                }
            }
            else if (registeredUserRulesCriteria != null)
            {
                Criteria = registeredUserRulesCriteria;
            }
            else
            {
                Criteria = null;
            }
            CriteriaInString = Criteria?.ToString();
        }

        /// <summary>
        /// Lazy iterator that yields the internal rules first, then the user rules; a key present
        /// in both sets appears twice.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetRegisteredRules()
        {
            if (registeredRules?.Count > 0)
            {
                foreach (var item in registeredRules)
                {
                    yield return item;
                }
            }
            if (registeredUserRules?.Count > 0)
            {
                foreach (var item in registeredUserRules)
                {
                    yield return item;
                }
            }
        }

        /// <summary>
        /// Leaves the dictionary allocated but empty, then recomputes Criteria from the internal
        /// rules alone.
        /// </summary>
        public void ClearUserRules()
        {
            registeredUserRules?.Clear();
            registeredUserRulesCriteria = null;
            registeredUserRulesCriteriaInString = null;
            UpdateCriteria();
        }

        /// <summary>
        /// Shows Empty instead of null when no rule is registered.
        /// </summary>
        public override string ToString()
        {
            return CriteriaInString ?? "Empty";
        }

        #endregion
    }

    public class ActionInfo
    {
        #region Properties

        public string ActionId { get; }

        public bool IsVisibleInRibbon { get; private set; }

        public bool IsVisibleInToolbar { get; private set; }

        public bool IsVisibleInContextMenu { get; private set; }
        public bool IsVisibleInNestedContextMenu { get; private set; }

        public bool IsVisibilityLoaded { get; private set; } 

        #endregion

        #region Methods

        public ActionInfo(string actionId)
        {
            ActionId = actionId;
        }

        /// <summary>
        /// A null visibility keeps the previous flags, which are false on a fresh instance, yet
        /// IsVisibilityLoaded still becomes true.
        /// </summary>
        public void ReloadVisibility(ApplicationModelSettings.ActionVisibility.IModelActionVisibility visibility)
        {
            if (visibility != null)
            {
                this.IsVisibleInContextMenu = visibility.IsVisibleInContextMenu;
                this.IsVisibleInNestedContextMenu = visibility.IsVisibleInNestedContextMenu;
                this.IsVisibleInRibbon = visibility.IsVisibleInRibbon;
                this.IsVisibleInToolbar = visibility.IsVisibleInToolBar;
            }
            IsVisibilityLoaded = true;
        }

        #endregion
    }
}
