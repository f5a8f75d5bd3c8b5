namespace VELTETOR.Enterprise.Xaf.Win.Localization {
    using System;

    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class LocalizationResource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal LocalizationResource() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("VELTETOR.Enterprise.Xaf.Win.Localization.LocalizationResource", typeof(LocalizationResource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Actual value.
        /// </summary>
        internal static string ActualValue {
            get {
                return ResourceManager.GetString("ActualValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All.
        /// </summary>
        internal static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to All selected records must have the same workflow state.
        /// </summary>
        internal static string AllSelectedRecordsMustHaveTheSameWorkflowState {
            get {
                return ResourceManager.GetString("AllSelectedRecordsMustHaveTheSameWorkflowState", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to As new.
        /// </summary>
        internal static string AsNew {
            get {
                return ResourceManager.GetString("AsNew", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask move confirmation when needed cannot move more than0 records at once please reduce the number of selected items and try again: {0}.
        /// </summary>
        internal static string AskMoveConfirmationWhenNeeded_CannotMoveMoreThan0RecordsAtOncePleaseReduceTheNumberOfSelectedItemsAndTryAgain {
            get {
                return ResourceManager.GetString("AskMoveConfirmationWhenNeeded_CannotMoveMoreThan0RecordsAtOncePleaseReduceTheNumberOfSelectedItemsAndTryAgain", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask move confirmation when needed do you want to continue.
        /// </summary>
        internal static string AskMoveConfirmationWhenNeeded_DoYouWantToContinue {
            get {
                return ResourceManager.GetString("AskMoveConfirmationWhenNeeded_DoYouWantToContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask move confirmation when needed hierarchy.
        /// </summary>
        internal static string AskMoveConfirmationWhenNeeded_Hierarchy {
            get {
                return ResourceManager.GetString("AskMoveConfirmationWhenNeeded_Hierarchy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ask move confirmation when needed moving the selected records and their descendants will affect multiple objects in the hierarchy count0: {0}.
        /// </summary>
        internal static string AskMoveConfirmationWhenNeeded_MovingTheSelectedRecordsAndTheirDescendantsWillAffectMultipleObjectsInTheHierarchyCount0 {
            get {
                return ResourceManager.GetString("AskMoveConfirmationWhenNeeded_MovingTheSelectedRecordsAndTheirDescendantsWillAffectMultipleObjectsInTheHierarchyCount0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Between.
        /// </summary>
        internal static string Between {
            get {
                return ResourceManager.GetString("Between", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot copy empty content to the clipboard.
        /// </summary>
        internal static string CannotCopyEmptyContentToTheClipboard {
            get {
                return ResourceManager.GetString("CannotCopyEmptyContentToTheClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Center.
        /// </summary>
        internal static string Center {
            get {
                return ResourceManager.GetString("Center", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing the application language will not affect users who have already set their preferred language would you like to continue: {0}.
        /// </summary>
        internal static string ChangingTheApplicationLanguageWillNotAffectUsersWhoHaveAlreadySetTheirPreferredLanguageWouldYouLikeToContinue {
            get {
                return ResourceManager.GetString("ChangingTheApplicationLanguageWillNotAffectUsersWhoHaveAlreadySetTheirPreferredLanguageWouldYouLikeToContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changing the application region will not affect users who have already set their preferred region would you like to continue: {0}.
        /// </summary>
        internal static string ChangingTheApplicationRegionWillNotAffectUsersWhoHaveAlreadySetTheirPreferredRegionWouldYouLikeToContinue {
            get {
                return ResourceManager.GetString("ChangingTheApplicationRegionWillNotAffectUsersWhoHaveAlreadySetTheirPreferredRegionWouldYouLikeToContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose from tree.
        /// </summary>
        internal static string ChooseFromTree {
            get {
                return ResourceManager.GetString("ChooseFromTree", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Clear.
        /// </summary>
        internal static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color.
        /// </summary>
        internal static string Color {
            get {
                return ResourceManager.GetString("Color", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Color settings.
        /// </summary>
        internal static string ColorSettings {
            get {
                return ResourceManager.GetString("ColorSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Columns.
        /// </summary>
        internal static string Columns {
            get {
                return ResourceManager.GetString("Columns", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Components.
        /// </summary>
        internal static string Components {
            get {
                return ResourceManager.GetString("Components", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy.
        /// </summary>
        internal static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy header.
        /// </summary>
        internal static string CopyHeader {
            get {
                return ResourceManager.GetString("CopyHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file {0} holds no object of this type..
        /// </summary>
        internal static string TheFile0HoldsNoObjectOfThisType {
            get {
                return ResourceManager.GetString("TheFile0HoldsNoObjectOfThisType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The list already has the columns {0}. Replace them (Yes), add new columns beside them (No) or cancel?.
        /// </summary>
        internal static string TheListAlreadyHasTheColumns0ReplaceThem {
            get {
                return ResourceManager.GetString("TheListAlreadyHasTheColumns0ReplaceThem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy the view id to your clipboard.
        /// </summary>
        internal static string CopyTheViewIDToYourClipboard {
            get {
                return ResourceManager.GetString("CopyTheViewIDToYourClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Copy value.
        /// </summary>
        internal static string CopyValue {
            get {
                return ResourceManager.GetString("CopyValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create actions core this record cannot be moved.
        /// </summary>
        internal static string CreateActionsCore_ThisRecordCannotBeMoved {
            get {
                return ResourceManager.GetString("CreateActionsCore_ThisRecordCannotBeMoved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current database.
        /// </summary>
        internal static string CurrentDatabase {
            get {
                return ResourceManager.GetString("CurrentDatabase", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current user cannot change the range type.
        /// </summary>
        internal static string CurrentUserCannotChangeTheRangeType {
            get {
                return ResourceManager.GetString("CurrentUserCannotChangeTheRangeType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current value.
        /// </summary>
        internal static string CurrentValue {
            get {
                return ResourceManager.GetString("CurrentValue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current view.
        /// </summary>
        internal static string CurrentView {
            get {
                return ResourceManager.GetString("CurrentView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string Custom {
            get {
                return ResourceManager.GetString("Custom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data sources.
        /// </summary>
        internal static string DataSources {
            get {
                return ResourceManager.GetString("DataSources", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Date.
        /// </summary>
        internal static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Day0 n0.
        /// </summary>
        internal static string Day0N0 {
            get {
                return ResourceManager.GetString("Day0N0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Deleted record.
        /// </summary>
        internal static string DeletedRecord {
            get {
                return ResourceManager.GetString("DeletedRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Detach from hierarchy confirmation.
        /// </summary>
        internal static string DetachFromHierarchy_Confirmation {
            get {
                return ResourceManager.GetString("DetachFromHierarchy_Confirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Developer language.
        /// </summary>
        internal static string DeveloperLanguage {
            get {
                return ResourceManager.GetString("DeveloperLanguage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Direct.
        /// </summary>
        internal static string Direct {
            get {
                return ResourceManager.GetString("Direct", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Direct only.
        /// </summary>
        internal static string DirectOnly {
            get {
                return ResourceManager.GetString("DirectOnly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable message impersonate user action disabled on users.
        /// </summary>
        internal static string DisableMessage_ImpersonateUserAction_DisabledOnUsers {
            get {
                return ResourceManager.GetString("DisableMessage_ImpersonateUserAction_DisabledOnUsers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable message impersonate user action impersonating self.
        /// </summary>
        internal static string DisableMessage_ImpersonateUserAction_ImpersonatingSelf {
            get {
                return ResourceManager.GetString("DisableMessage_ImpersonateUserAction_ImpersonatingSelf", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable message impersonate user action impersonation while impersonating.
        /// </summary>
        internal static string DisableMessage_ImpersonateUserAction_ImpersonationWhileImpersonating {
            get {
                return ResourceManager.GetString("DisableMessage_ImpersonateUserAction_ImpersonationWhileImpersonating", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable message impersonate user action user not active.
        /// </summary>
        internal static string DisableMessage_ImpersonateUserAction_UserNotActive {
            get {
                return ResourceManager.GetString("DisableMessage_ImpersonateUserAction_UserNotActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document content was replaced sucessfully.
        /// </summary>
        internal static string DocumentContentWasReplacedSucessfully {
            get {
                return ResourceManager.GetString("DocumentContentWasReplacedSucessfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document has empty link.
        /// </summary>
        internal static string DocumentHasEmptyLink {
            get {
                return ResourceManager.GetString("DocumentHasEmptyLink", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document is deleted.
        /// </summary>
        internal static string DocumentIsDeleted {
            get {
                return ResourceManager.GetString("DocumentIsDeleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document is not uploaded yet.
        /// </summary>
        internal static string DocumentIsNotUploadedYet {
            get {
                return ResourceManager.GetString("DocumentIsNotUploadedYet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document link was coppied to the clipboard.
        /// </summary>
        internal static string DocumentLinkWasCoppiedToTheClipboard {
            get {
                return ResourceManager.GetString("DocumentLinkWasCoppiedToTheClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Does not equal.
        /// </summary>
        internal static string DoesNotEqual {
            get {
                return ResourceManager.GetString("DoesNotEqual", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edge.
        /// </summary>
        internal static string Edge {
            get {
                return ResourceManager.GetString("Edge", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Empty text.
        /// </summary>
        internal static string EmptyText {
            get {
                return ResourceManager.GetString("EmptyText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enabled.
        /// </summary>
        internal static string Enabled {
            get {
                return ResourceManager.GetString("Enabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter the search term.
        /// </summary>
        internal static string EnterTheSearchTerm {
            get {
                return ResourceManager.GetString("EnterTheSearchTerm", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error colon.
        /// </summary>
        internal static string ErrorColon {
            get {
                return ResourceManager.GetString("ErrorColon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 days less than5.
        /// </summary>
        internal static string Every0N0DaysLessThan5 {
            get {
                return ResourceManager.GetString("Every0N0DaysLessThan5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 days more than4.
        /// </summary>
        internal static string Every0N0DaysMoreThan4 {
            get {
                return ResourceManager.GetString("Every0N0DaysMoreThan4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 months less than5.
        /// </summary>
        internal static string Every0N0MonthsLessThan5 {
            get {
                return ResourceManager.GetString("Every0N0MonthsLessThan5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 months more than4.
        /// </summary>
        internal static string Every0N0MonthsMoreThan4 {
            get {
                return ResourceManager.GetString("Every0N0MonthsMoreThan4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 weeks less than5.
        /// </summary>
        internal static string Every0N0WeeksLessThan5 {
            get {
                return ResourceManager.GetString("Every0N0WeeksLessThan5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 weeks more than4.
        /// </summary>
        internal static string Every0N0WeeksMoreThan4 {
            get {
                return ResourceManager.GetString("Every0N0WeeksMoreThan4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 years less than5.
        /// </summary>
        internal static string Every0N0YearsLessThan5 {
            get {
                return ResourceManager.GetString("Every0N0YearsLessThan5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every0 n0 years more than4.
        /// </summary>
        internal static string Every0N0YearsMoreThan4 {
            get {
                return ResourceManager.GetString("Every0N0YearsMoreThan4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every day.
        /// </summary>
        internal static string EveryDay {
            get {
                return ResourceManager.GetString("EveryDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every month.
        /// </summary>
        internal static string EveryMonth {
            get {
                return ResourceManager.GetString("EveryMonth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every week.
        /// </summary>
        internal static string EveryWeek {
            get {
                return ResourceManager.GetString("EveryWeek", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every year.
        /// </summary>
        internal static string EveryYear {
            get {
                return ResourceManager.GetString("EveryYear", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Extra large.
        /// </summary>
        internal static string ExtraLarge {
            get {
                return ResourceManager.GetString("ExtraLarge", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Failed to evaluate custom property.
        /// </summary>
        internal static string FailedToEvaluateCustomProperty {
            get {
                return ResourceManager.GetString("FailedToEvaluateCustomProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Favorite.
        /// </summary>
        internal static string Favorite {
            get {
                return ResourceManager.GetString("Favorite", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter.
        /// </summary>
        internal static string Filter {
            get {
                return ResourceManager.GetString("Filter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filter equals.
        /// </summary>
        internal static string Filter_Equals {
            get {
                return ResourceManager.GetString("Filter_Equals", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to From.
        /// </summary>
        internal static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Full name.
        /// </summary>
        internal static string FullName {
            get {
                return ResourceManager.GetString("FullName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Globalization.
        /// </summary>
        internal static string Globalization {
            get {
                return ResourceManager.GetString("Globalization", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Greater than.
        /// </summary>
        internal static string GreaterThan {
            get {
                return ResourceManager.GetString("GreaterThan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Greater than or equal to.
        /// </summary>
        internal static string GreaterThanOrEqualTo {
            get {
                return ResourceManager.GetString("GreaterThanOrEqualTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Group by.
        /// </summary>
        internal static string GroupBy {
            get {
                return ResourceManager.GetString("GroupBy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Grouping.
        /// </summary>
        internal static string Grouping {
            get {
                return ResourceManager.GetString("Grouping", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Header copied to clipboard.
        /// </summary>
        internal static string HeaderCopiedToClipboard {
            get {
                return ResourceManager.GetString("HeaderCopiedToClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide details.
        /// </summary>
        internal static string HideDetails {
            get {
                return ResourceManager.GetString("HideDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide filter panel.
        /// </summary>
        internal static string HideFilterPanel {
            get {
                return ResourceManager.GetString("HideFilterPanel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image preview.
        /// </summary>
        internal static string ImagePreview {
            get {
                return ResourceManager.GetString("ImagePreview", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Image was successfully copied to the clipboard.
        /// </summary>
        internal static string ImageWasSuccessfullyCopiedToTheClipboard {
            get {
                return ResourceManager.GetString("ImageWasSuccessfullyCopiedToTheClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Images.
        /// </summary>
        internal static string Images {
            get {
                return ResourceManager.GetString("Images", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In the current mode it is not possible to select more than0 records.
        /// </summary>
        internal static string InTheCurrentModeItIsNotPossibleToSelectMoreThan0Records {
            get {
                return ResourceManager.GetString("InTheCurrentModeItIsNotPossibleToSelectMoreThan0Records", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Insufficient permissions for action0: {0}.
        /// </summary>
        internal static string InsufficientPermissionsForAction0 {
            get {
                return ResourceManager.GetString("InsufficientPermissionsForAction0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Intervals.
        /// </summary>
        internal static string Intervals {
            get {
                return ResourceManager.GetString("Intervals", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid criteria00 error message01: {0} {1}.
        /// </summary>
        internal static string InvalidCriteria00ErrorMessage01 {
            get {
                return ResourceManager.GetString("InvalidCriteria00ErrorMessage01", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Language.
        /// </summary>
        internal static string Language {
            get {
                return ResourceManager.GetString("Language", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Large.
        /// </summary>
        internal static string Large {
            get {
                return ResourceManager.GetString("Large", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Last comment.
        /// </summary>
        internal static string LastComment {
            get {
                return ResourceManager.GetString("LastComment", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Less than.
        /// </summary>
        internal static string LessThan {
            get {
                return ResourceManager.GetString("LessThan", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Less than or equal to.
        /// </summary>
        internal static string LessThanOrEqualTo {
            get {
                return ResourceManager.GetString("LessThanOrEqualTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Load.
        /// </summary>
        internal static string Load {
            get {
                return ResourceManager.GetString("Load", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Localization.
        /// </summary>
        internal static string Localization {
            get {
                return ResourceManager.GetString("Localization", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logging to the same file error.
        /// </summary>
        internal static string LoggingToTheSameFileError {
            get {
                return ResourceManager.GetString("LoggingToTheSameFileError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logging to the same file message.
        /// </summary>
        internal static string LoggingToTheSameFileMessage {
            get {
                return ResourceManager.GetString("LoggingToTheSameFileMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manage favorites.
        /// </summary>
        internal static string ManageFavorites {
            get {
                return ResourceManager.GetString("ManageFavorites", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Medium.
        /// </summary>
        internal static string Medium {
            get {
                return ResourceManager.GetString("Medium", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu anchor.
        /// </summary>
        internal static string Menu_Anchor {
            get {
                return ResourceManager.GetString("Menu_Anchor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu anchor to left.
        /// </summary>
        internal static string Menu_Anchor_ToLeft {
            get {
                return ResourceManager.GetString("Menu_Anchor_ToLeft", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Menu anchor to right.
        /// </summary>
        internal static string Menu_Anchor_ToRight {
            get {
                return ResourceManager.GetString("Menu_Anchor_ToRight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message.
        /// </summary>
        internal static string Message {
            get {
                return ResourceManager.GetString("Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Move.
        /// </summary>
        internal static string Move {
            get {
                return ResourceManager.GetString("Move", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to My favorites.
        /// </summary>
        internal static string MyFavorites {
            get {
                return ResourceManager.GetString("MyFavorites", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Name.
        /// </summary>
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Needle.
        /// </summary>
        internal static string Needle {
            get {
                return ResourceManager.GetString("Needle", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New data set.
        /// </summary>
        internal static string NewDataSet {
            get {
                return ResourceManager.GetString("NewDataSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No other workflow transitions are available from the current state.
        /// </summary>
        internal static string NoOtherWorkflowTransitionsAreAvailableFromTheCurrentState {
            get {
                return ResourceManager.GetString("NoOtherWorkflowTransitionsAreAvailableFromTheCurrentState", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No targets are currently available would you like to create a new0.
        /// </summary>
        internal static string NoTargetsAreCurrentlyAvailableWouldYouLikeToCreateANew0 {
            get {
                return ResourceManager.GetString("NoTargetsAreCurrentlyAvailableWouldYouLikeToCreateANew0", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open.
        /// </summary>
        internal static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open folder.
        /// </summary>
        internal static string OpenFolder {
            get {
                return ResourceManager.GetString("OpenFolder", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Paste.
        /// </summary>
        internal static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Preview.
        /// </summary>
        internal static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range.
        /// </summary>
        internal static string Range {
            get {
                return ResourceManager.GetString("Range", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range bar.
        /// </summary>
        internal static string RangeBar {
            get {
                return ResourceManager.GetString("RangeBar", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range bar location.
        /// </summary>
        internal static string RangeBarLocation {
            get {
                return ResourceManager.GetString("RangeBarLocation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range control view controller update change range type items daily.
        /// </summary>
        internal static string RangeControlViewController_UpdateChangeRangeTypeItems_Daily {
            get {
                return ResourceManager.GetString("RangeControlViewController_UpdateChangeRangeTypeItems_Daily", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range control view controller update change range type items disabled.
        /// </summary>
        internal static string RangeControlViewController_UpdateChangeRangeTypeItems_Disabled {
            get {
                return ResourceManager.GetString("RangeControlViewController_UpdateChangeRangeTypeItems_Disabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range control view controller update change range type items hourly.
        /// </summary>
        internal static string RangeControlViewController_UpdateChangeRangeTypeItems_Hourly {
            get {
                return ResourceManager.GetString("RangeControlViewController_UpdateChangeRangeTypeItems_Hourly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range control view controller update change range type items monthly.
        /// </summary>
        internal static string RangeControlViewController_UpdateChangeRangeTypeItems_Monthly {
            get {
                return ResourceManager.GetString("RangeControlViewController_UpdateChangeRangeTypeItems_Monthly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range control view controller update change range type items quarterly.
        /// </summary>
        internal static string RangeControlViewController_UpdateChangeRangeTypeItems_Quarterly {
            get {
                return ResourceManager.GetString("RangeControlViewController_UpdateChangeRangeTypeItems_Quarterly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range control view controller update change range type items weekly.
        /// </summary>
        internal static string RangeControlViewController_UpdateChangeRangeTypeItems_Weekly {
            get {
                return ResourceManager.GetString("RangeControlViewController_UpdateChangeRangeTypeItems_Weekly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range control view controller update change range type items yearly.
        /// </summary>
        internal static string RangeControlViewController_UpdateChangeRangeTypeItems_Yearly {
            get {
                return ResourceManager.GetString("RangeControlViewController_UpdateChangeRangeTypeItems_Yearly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reason add new files on documents supported object select at least one record.
        /// </summary>
        internal static string Reason_AddNewFilesOnDocumentsSupportedObject_SelectAtLeastOneRecord {
            get {
                return ResourceManager.GetString("Reason_AddNewFilesOnDocumentsSupportedObject_SelectAtLeastOneRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reason add new files on documents supported object selected objects exceeded limit: {0}.
        /// </summary>
        internal static string Reason_AddNewFilesOnDocumentsSupportedObject_SelectedObjectsExceededLimit {
            get {
                return ResourceManager.GetString("Reason_AddNewFilesOnDocumentsSupportedObject_SelectedObjectsExceededLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Record does not have a document.
        /// </summary>
        internal static string RecordDoesNotHaveADocument {
            get {
                return ResourceManager.GetString("RecordDoesNotHaveADocument", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Related.
        /// </summary>
        internal static string Related {
            get {
                return ResourceManager.GetString("Related", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Related document cannot be unlinked.
        /// </summary>
        internal static string RelatedDocumentCannotBeUnlinked {
            get {
                return ResourceManager.GetString("RelatedDocumentCannotBeUnlinked", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Related only.
        /// </summary>
        internal static string RelatedOnly {
            get {
                return ResourceManager.GetString("RelatedOnly", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Replace.
        /// </summary>
        internal static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save as.
        /// </summary>
        internal static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Schema.
        /// </summary>
        internal static string Schema {
            get {
                return ResourceManager.GetString("Schema", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Settings.
        /// </summary>
        internal static string Settings {
            get {
                return ResourceManager.GetString("Settings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show details.
        /// </summary>
        internal static string ShowDetails {
            get {
                return ResourceManager.GetString("ShowDetails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show filter panel.
        /// </summary>
        internal static string ShowFilterPanel {
            get {
                return ResourceManager.GetString("ShowFilterPanel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show in hierarchy action on execute close.
        /// </summary>
        internal static string ShowInHierarchyActionOnExecute_Close {
            get {
                return ResourceManager.GetString("ShowInHierarchyActionOnExecute_Close", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show list.
        /// </summary>
        internal static string ShowList {
            get {
                return ResourceManager.GetString("ShowList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show more information.
        /// </summary>
        internal static string ShowMoreInformation {
            get {
                return ResourceManager.GetString("ShowMoreInformation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show thumbnails.
        /// </summary>
        internal static string ShowThumbnails {
            get {
                return ResourceManager.GetString("ShowThumbnails", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Size.
        /// </summary>
        internal static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Skip.
        /// </summary>
        internal static string Skip {
            get {
                return ResourceManager.GetString("Skip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Small.
        /// </summary>
        internal static string Small {
            get {
                return ResourceManager.GetString("Small", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some action access rules are invalid contact your administrator.
        /// </summary>
        internal static string SomeActionAccessRulesAreInvalidContactYourAdministrator {
            get {
                return ResourceManager.GetString("SomeActionAccessRulesAreInvalidContactYourAdministrator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sorting.
        /// </summary>
        internal static string Sorting {
            get {
                return ResourceManager.GetString("Sorting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stored view controller handler reload action items data set.
        /// </summary>
        internal static string StoredViewControllerHandler_ReloadActionItems_DataSet {
            get {
                return ResourceManager.GetString("StoredViewControllerHandler_ReloadActionItems_DataSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stored view controller handler reload action items header.
        /// </summary>
        internal static string StoredViewControllerHandler_ReloadActionItems_Header {
            get {
                return ResourceManager.GetString("StoredViewControllerHandler_ReloadActionItems_Header", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stored view controller handler reload action items view.
        /// </summary>
        internal static string StoredViewControllerHandler_ReloadActionItems_View {
            get {
                return ResourceManager.GetString("StoredViewControllerHandler_ReloadActionItems_View", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stored view does not have a data set.
        /// </summary>
        internal static string StoredViewDoesNotHaveADataSet {
            get {
                return ResourceManager.GetString("StoredViewDoesNotHaveADataSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stored view does not have a header.
        /// </summary>
        internal static string StoredViewDoesNotHaveAHeader {
            get {
                return ResourceManager.GetString("StoredViewDoesNotHaveAHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Stored save action.
        /// </summary>
        internal static string Stored_Save_Action {
            get {
                return ResourceManager.GetString("Stored_Save_Action", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template factory impersonating message: {0}.
        /// </summary>
        internal static string TemplateFactory_ImpersonatingMessage {
            get {
                return ResourceManager.GetString("TemplateFactory_ImpersonatingMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file was saved successfully.
        /// </summary>
        internal static string TheFileWasSavedSuccessfully {
            get {
                return ResourceManager.GetString("TheFileWasSavedSuccessfully", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file with a dat extension cannot be opened.
        /// </summary>
        internal static string TheFileWithADatExtensionCannotBeOpened {
            get {
                return ResourceManager.GetString("TheFileWithADatExtensionCannotBeOpened", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The record0 was deleted by another user: {0}.
        /// </summary>
        internal static string TheRecord0WasDeletedByAnotherUser {
            get {
                return ResourceManager.GetString("TheRecord0WasDeletedByAnotherUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The record is not attached to any parent item.
        /// </summary>
        internal static string TheRecordIsNotAttachedToAnyParentItem {
            get {
                return ResourceManager.GetString("TheRecordIsNotAttachedToAnyParentItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected users will have their language set to0 for the change to take effect the users must sign out of the application and sign in again11 would you like to continue: {0} {1}.
        /// </summary>
        internal static string TheSelectedUsersWillHaveTheirLanguageSetTo0ForTheChangeToTakeEffectTheUsersMustSignOutOfTheApplicationAndSignInAgain11WouldYouLikeToContinue {
            get {
                return ResourceManager.GetString("TheSelectedUsersWillHaveTheirLanguageSetTo0ForTheChangeToTakeEffectTheUsersMustSignOutOfTheApplicationAndSignInAgain11WouldYouLikeToContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The selected users will have their region set to0 for the change to take effect the users must sign out of the application and sign in again11 would you like to continue: {0} {1}.
        /// </summary>
        internal static string TheSelectedUsersWillHaveTheirRegionSetTo0ForTheChangeToTakeEffectTheUsersMustSignOutOfTheApplicationAndSignInAgain11WouldYouLikeToContinue {
            get {
                return ResourceManager.GetString("TheSelectedUsersWillHaveTheirRegionSetTo0ForTheChangeToTakeEffectTheUsersMustSignOutOfTheApplicationAndSignInAgain11WouldYouLikeToContinue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The value for this cell could not be calculated please check the syntax and validity of the specified criteria00 b possible causes of the error b0 reference to a column that does not exist in the current data model0 unsupported use of joins eg free joins in this context0 mathematical error eg division by zero or invalid data conversion0 typo in the field name: {0}.
        /// </summary>
        internal static string TheValueForThisCellCouldNotBeCalculatedPleaseCheckTheSyntaxAndValidityOfTheSpecifiedCriteria00BPossibleCausesOfTheErrorB0ReferenceToAColumnThatDoesNotExistInTheCurrentDataModel0UnsupportedUseOfJoinsEGFreeJoinsInThisContext0MathematicalErrorEGDivisionByZeroOrInvalidDataConversion0TypoInTheFieldName {
            get {
                return ResourceManager.GetString("TheValueForThisCellCouldNotBeCalculatedPleaseCheckTheSyntaxAndValidityOfTheSpecifiedCriteria00BPossibleCausesOfTheErrorB0ReferenceToAColumnThatDoesNotExistInTheCurrentDataModel0UnsupportedUseOfJoinsEGFreeJoinsInThisContext0MathematicalErrorEGDivisionByZeroOrInvalidDataConversion0TypoInTheFieldName", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to The view id has been successfully copied to the clipboard.
        /// </summary>
        internal static string TheViewIDHasBeenSuccessfullyCopiedToTheClipboard {
            get {
                return ResourceManager.GetString("TheViewIDHasBeenSuccessfullyCopiedToTheClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This editor is already in use.
        /// </summary>
        internal static string ThisEditorIsAlreadyInUse {
            get {
                return ResourceManager.GetString("ThisEditorIsAlreadyInUse", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This operation uses an action that is not supported in the workflow.
        /// </summary>
        internal static string ThisOperationUsesAnActionThatIsNotSupportedInTheWorkflow {
            get {
                return ResourceManager.GetString("ThisOperationUsesAnActionThatIsNotSupportedInTheWorkflow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to This record has been deleted closing the tab the tab will now be closed.
        /// </summary>
        internal static string ThisRecordHasBeenDeletedClosingTheTabTheTabWillNowBeClosed {
            get {
                return ResourceManager.GetString("ThisRecordHasBeenDeletedClosingTheTabTheTabWillNowBeClosed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tick marks.
        /// </summary>
        internal static string TickMarks {
            get {
                return ResourceManager.GetString("TickMarks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tiles.
        /// </summary>
        internal static string Tiles {
            get {
                return ResourceManager.GetString("Tiles", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To.
        /// </summary>
        internal static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To end.
        /// </summary>
        internal static string ToEnd {
            get {
                return ResourceManager.GetString("ToEnd", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To start.
        /// </summary>
        internal static string ToStart {
            get {
                return ResourceManager.GetString("ToStart", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Translation.
        /// </summary>
        internal static string Translation {
            get {
                return ResourceManager.GetString("Translation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Translation may take a few minutes to complete please note that all currently open records will be closed during this process are you sure you want to proceed.
        /// </summary>
        internal static string TranslationMayTakeAFewMinutesToCompletePleaseNoteThatAllCurrentlyOpenRecordsWillBeClosedDuringThisProcessAreYouSureYouWantToProceed {
            get {
                return ResourceManager.GetString("TranslationMayTakeAFewMinutesToCompletePleaseNoteThatAllCurrentlyOpenRecordsWillBeClosedDuringThisProcessAreYouSureYouWantToProceed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to apply this data set as a filter excessive complexity.
        /// </summary>
        internal static string UnableToApplyThisDataSetAsAFilterExcessiveComplexity {
            get {
                return ResourceManager.GetString("UnableToApplyThisDataSetAsAFilterExcessiveComplexity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More information.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_MoreInformation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_MoreInformation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Errors.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_StoredFilter_Errors {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_StoredFilter_Errors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Errors.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_StoredListView_Errors {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_StoredListView_Errors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Errors: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_View_Errors {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_View_Errors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Errors: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_View_Fatal_Errors {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_BusinessModelling_UI_StoredViewObjects_StoredViewObjectsManager_View_Fatal_Errors", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default error report rext.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_DefaultErrorReportRext {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_DefaultErrorReportRext", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default feedback report text.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_DefaultFeedbackReportText {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_DefaultFeedbackReportText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error explanation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_ErrorExplanation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_ErrorExplanation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error report.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_ErrorReport {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_ErrorReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feed back report.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_FeedBackReport {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_FeedBackReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feedback explanation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_FeedbackExplanation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_FeedbackExplanation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_Warning {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_Warning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning explanation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_WarningExplanation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_Configuration_ExceptionReporterConfiguration_ExceptionReporterConfiguration_WarningExplanation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Support info company.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoCompany {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoCompany", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Support info email.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoEmail {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoEmail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Support info phone.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoPhone {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoPhone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Support info web.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoWeb {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_CreateSupportInfo_SupportInfoWeb", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Format exception inner exception.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionInnerException {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionInnerException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Format exception message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Format exception stack trace.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionStackTrace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionStackTrace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Format exception type.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionType {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_FormatException_FormatExceptionType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Detail group.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_DetailGroup {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_DetailGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group application info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupApplicationInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupApplicationInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic child action info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildActionInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildActionInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic child rules info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildRulesInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildRulesInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic child tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic child view info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildViewInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticChildViewInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic main action info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainActionInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainActionInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic main rules info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainRulesInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainRulesInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic main tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group diagnostic main view info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainViewInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupDiagnosticMainViewInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group error detail tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupErrorDetailTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupErrorDetailTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group log info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupLogInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupLogInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group screenshot tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupScreenshotTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupScreenshotTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error details group security info tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupSecurityInfoTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ErrorDetailsGroupSecurityInfoTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report group.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroup {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroup", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report group report information attachment field.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupReportInformationAttachmentField {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupReportInformationAttachmentField", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report group report information tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupReportInformationTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupReportInformationTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Report group support tab.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupSupportTab {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_ReportGroupSupportTab", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple button cancel.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonCancel {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonCancel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple button exit.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonExit {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonExit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple button ok.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonOk {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonOk", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple button send report.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonSendReport {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonSendReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simple button send report info.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonSendReportInfo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_LocalizeComponents_SimpleButtonSendReportInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Send exception mail report dialog caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendReport_SendExceptionMailReportDialogCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendReport_SendExceptionMailReportDialogCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Send exception mail report dialog text: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendReport_SendExceptionMailReportDialogText {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendReport_SendExceptionMailReportDialogText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sending email failure.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendingEmailFailure {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendingEmailFailure", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sending email success.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendingEmailSuccess {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SendingEmailSuccess", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error text.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_ErrorText {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_ErrorText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feed back text.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_FeedBackText {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_FeedBackText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning text.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_WarningText {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_SetupForm_WarningText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quit application message box caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_simpleButton_Exit_Click_1_QuitApplicationMessageBoxCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_simpleButton_Exit_Click_1_QuitApplicationMessageBoxCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Quit application message box text.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_simpleButton_Exit_Click_1_QuitApplicationMessageBoxText {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Win_Controls_ExceptionReporting_ErrorReporter_UI_Forms_ExceptionReporter_simpleButton_Exit_Click_1_QuitApplicationMessageBoxText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Dashboard deleted by another user.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_Dashboard_Win_Controllers_DashboardWindowController_DashboardAction_Execute_DashboardDeletedByAnotherUser {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_Dashboard_Win_Controllers_DashboardWindowController_DashboardAction_Execute_DashboardDeletedByAnotherUser", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manage dashboards caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_Dashboard_Win_Controllers_DashboardWindowController_ReloadDashboardItems_ManageDashboardsCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_Dashboard_Win_Controllers_DashboardWindowController_ReloadDashboardItems_ManageDashboardsCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Master object is safely deleted.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_MASTER_OBJECT_IS_SAFELY_DELETED_MasterObjectIsSafelyDeleted {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_MASTER_OBJECT_IS_SAFELY_DELETED_MasterObjectIsSafelyDeleted", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is link.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_OnActivated_Document_is_link {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_OnActivated_Document_is_link", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Not link.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_OnActivated_Document_is_not_link {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Controllers_DocumentProviderWinViewController_OnActivated_Document_is_not_link", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to open file positive answer.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_DMSSession_WinClientDMSSession_DefaultProcessDocument_UnableToOpenFilePositiveAnswer {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_DMSSession_WinClientDMSSession_DefaultProcessDocument_UnableToOpenFilePositiveAnswer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Editors_DocumentLookupPropertyEditor_SetRepositoryItemReadOnly_OpenCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_DocumentManagementV2_Win_Editors_DocumentLookupPropertyEditor_SetRepositoryItemReadOnly_OpenCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit error.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionExecute_EditError {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionExecute_EditError", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alow edit true.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_AlowEditTrue {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_AlowEditTrue", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Only server and clinet mode.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_OnlyServerAndClinetMode {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_OnlyServerAndClinetMode", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Write security operation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_WriteSecurityOperation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_MultiEditActionOnControlsCreated_WriteSecurityOperation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Is active.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ProcessCurrentObjectActionChanged_IsActive {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ProcessCurrentObjectActionChanged_IsActive", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disabled by.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_DisabledBy {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_DisabledBy", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two or more must be selected.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_TwoOrMoreMustBeSelected {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_TwoOrMoreMustBeSelected", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Write security operation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_WriteSecurityOperation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewControllerMultiEdit_ViewSelectionChanged_WriteSecurityOperation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Non persistent multi edit.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEditActionOnControlsCreated_NonPersistentMultiEdit {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEditActionOnControlsCreated_NonPersistentMultiEdit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Changed.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEdit_SelectionChanged_Cannot_be_changed {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEdit_SelectionChanged_Cannot_be_changed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected type.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEdit_SelectionChanged_MultiEdit_Same_Selected_Type {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Controllers_GeneralViewController_MultiEdit_SelectionChanged_MultiEdit_Same_Selected_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status bar dam.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfView_StatusBarDAM {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfView_StatusBarDAM", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status bar editor.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfView_StatusBarEditor {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfView_StatusBarEditor", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status bar localization.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfWindow_StatusBarLocalization {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfWindow_StatusBarLocalization", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Status bar server.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfWindow_StatusBarServer {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AdminInfoStatusBarWindowController_InitStatusBarOfWindow_StatusBarServer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Interval change confirmation question.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_OnActivated_IntervalChangeConfirmationQuestion {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_OnActivated_IntervalChangeConfirmationQuestion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Set auto refresh action items caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_Caption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Caption minutes: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_CaptionMinutes {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_CaptionMinutes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Caption seconds: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_CaptionSeconds {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetAutoRefreshActionItems_CaptionSeconds", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable auto refresh.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetEnableAutoRefreshAction_DisableAutoRefresh {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetEnableAutoRefreshAction_DisableAutoRefresh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable auto refresh.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetEnableAutoRefreshAction_EnableAutoRefresh {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_AutoRefreshViewController_SetEnableAutoRefreshAction_EnableAutoRefresh", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose language dialog description.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_ChooseLanguageDialogDescription {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_ChooseLanguageDialogDescription", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Region action confirmation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_RegionActionConfirmation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_ChooseLanguageActionExecute_RegionActionConfirmation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_FillSingleChoiceActionWithKnownLanguages_Default {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ChangeLanguageWindowController_FillSingleChoiceActionWithKnownLanguages_Default", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Different time.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_CheckDatabaseTime_DifferentTime {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_CheckDatabaseTime_DifferentTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check database time message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_CheckDatabaseTime_Message {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_CheckDatabaseTime_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Find client and database time compare configuration type message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_FindClientAndDatabaseTimeCompareConfigurationType_Message {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_FindClientAndDatabaseTimeCompareConfigurationType_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing controller.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_FindClientAndDatabaseTimeCompareConfigurationType_MissingController {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_FindClientAndDatabaseTimeCompareConfigurationType_MissingController", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Different time.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_SystemEventsTimeChanged_DifferentTime {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_SystemEventsTimeChanged_DifferentTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid time.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_SystemEventsTimeChanged_InvalidTime {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ClientAndDatabaseTimeCompareWindowController_SystemEventsTimeChanged_InvalidTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More information: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_CustomFillActionContainersWindowController_CreateSuperToolTip_MoreInformation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_CustomFillActionContainersWindowController_CreateSuperToolTip_MoreInformation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to File already used.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_CustomizeExportController_Export_FileAlreadyUsed {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_CustomizeExportController_Export_FileAlreadyUsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Edit sys objects.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_Dashboards_DashboardViewController_EditSysObjects {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_Dashboards_DashboardViewController_EditSysObjects", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Already saved: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_DockingDocumentHandler_HandleDocumentDeactivatedShowingUnsavedDocuments_AlreadySaved {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_DockingDocumentHandler_HandleDocumentDeactivatedShowingUnsavedDocuments_AlreadySaved", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default view.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_AddMandatoryStoredListViewActionItems_DefaultView {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_AddMandatoryStoredListViewActionItems_DefaultView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Manage stored views.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_AddMandatoryStoredListViewActionItems_ManageStoredViews {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_AddMandatoryStoredListViewActionItems_ManageStoredViews", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Save as.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_StoredFilterAction_Execute_SaveAs {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralViewController_StoredFilterAction_Execute_SaveAs", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More info.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_MoreInfo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_MoreInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simultaneous change exception message short.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_SimultaneousChangeExceptionMessageShort {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_SimultaneousChangeExceptionMessageShort", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning simultaneous changes.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_WarningSimultaneousChanges {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_LockController_CustomProcessSimultaneousModificationsException_WarningSimultaneousChanges", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cancel anchor column action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_CancelAnchorColumnActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_CancelAnchorColumnActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Change display format action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ChangeDisplayFormatActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ChangeDisplayFormatActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Column rename action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ColumnRenameActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ColumnRenameActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide footer.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_HideFooter {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_HideFooter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enable column auto width action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_EnableColumnAutoWidthActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_EnableColumnAutoWidthActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Hide column from preview action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_HideColumnFromPreviewActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_HideColumnFromPreviewActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show column id action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_ShowColumnIdActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_ShowColumnIdActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show column in preview action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_ShowColumnInPreviewActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_ShowColumnInPreviewActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update by expression action caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_UpdateByExpressionActionCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_MoveColumnToEndActionCaption_UpdateByExpressionActionCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show footer.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ShowFooter {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_ShowFooter", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Setup change list editor action grid.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_SetupChangeListEditorAction_Grid {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_SetupChangeListEditorAction_Grid", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pivot table.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_SetupChangeListEditorAction_PivotTable {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_SetupChangeListEditorAction_PivotTable", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show locking reasons in alerter caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_Caption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open detail.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_OpenDetail {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_OpenDetail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Show locking reasons in alerter text.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_Text {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_ShowLockingReasonsInAlerter_Text", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Unable to reset view settings: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_StoredListViewAction_Execute_UnableToResetViewSettings {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_StoredListViewAction_Execute_UnableToResetViewSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inactive.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_UpdateClearActiveFilterActionStatus_Filter_is_inactive {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_UpdateClearActiveFilterActionStatus_Filter_is_inactive", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_CAPTION {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_CAPTION", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_MESSAGE {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_MESSAGE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Permission.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_WRONG_USER_PERMISSION {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_STARTUP_CLOSE_ERROR_WRONG_USER_PERMISSION", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Record caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Leaving_Record_Caption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Leaving_Record_Caption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Record: {0} {1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Leaving_Unsaved_Record {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Leaving_Unsaved_Record", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Record.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Open_Related_Record {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Open_Related_Record", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Document deactivated save.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Save {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Save", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Closed: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Tab_Already_Closed {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GeneralWinMainWindowController_View_DocumentDeactivated_Tab_Already_Closed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New item row test.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_OnViewControlsCreated_NewItemRowTest {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_OnViewControlsCreated_NewItemRowTest", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Null data item.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_FilterPopupExcelData_NullDataItem {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_FilterPopupExcelData_NullDataItem", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Already open in another window.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_AlreadyOpenInAnotherWindow {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_AlreadyOpenInAnotherWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cannot edit opened in another window.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_CannotEditOpenedInAnotherWindow {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_CannotEditOpenedInAnotherWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Go to record.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_GoToRecord {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_GridViewControllers_GridViewController_gridView_MouseDown_GoToRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Test body.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_CustomizePopupWindowParams_TestBody {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_CustomizePopupWindowParams_TestBody", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Test subject.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_CustomizePopupWindowParams_TestSubject {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_CustomizePopupWindowParams_TestSubject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Execute fail.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_Fail {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_Fail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fail error message: {0} {1} {2}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_FailErrorMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_FailErrorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Execute success.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_Success {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_MailClientConfigurationViewController_TestSmtpConfigurationAction_Execute_Success", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Choose.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Choose {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Choose", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Create {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Create", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Fill in.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Fill_in {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_Fill_in", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lang specific separator.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificSeparator {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificSeparator", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lang specific type left bracket.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificTypeLeftBracket {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificTypeLeftBracket", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Lang specific type right bracket.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificTypeRightBracket {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_LangSpecificTypeRightBracket", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time span null text: {0} {1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_TimeSpanNullText {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetNullText_TimeSpanNullText", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range text from: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextFrom {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextFrom", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range text from to: {0} {1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextFromTo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextFromTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Range text up to: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextUpTo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_NullTextController_GetRangeText_RangeTextUpTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open related record caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_OpenRelatedObjectViewController_OpenRelatedRecordCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_OpenRelatedObjectViewController_OpenRelatedRecordCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pivot design mode enabled.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PivotGridControllers_PivotGridViewController_ChangePivotDataSourceAction_Execute_PivotDesignModeEnabled {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PivotGridControllers_PivotGridViewController_ChangePivotDataSourceAction_Execute_PivotDesignModeEnabled", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Pivot design mode record limit.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PivotGridControllers_PivotGridViewController_ChangePivotDataSourceAction_Execute_PivotDesignModeRecordLimit {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PivotGridControllers_PivotGridViewController_ChangePivotDataSourceAction_Execute_PivotDesignModeRecordLimit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Prompt on exit caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanExit_PromptOnExitCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanExit_PromptOnExitCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Prompt on exit message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanExit_PromptOnExitMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanExit_PromptOnExitMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log off prompt.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanLoggOff_LogOffPrompt {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_PromptOnExitWindowController_CanLoggOff_LogOffPrompt", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Select target direcotry.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ReportViewController_ExportReportActionExecute_SelectTargetDirecotry {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ReportViewController_ExportReportActionExecute_SelectTargetDirecotry", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Designer not availabe.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ReportViewController_View_SelectionChanged_DesignerNotAvailabe {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_ReportViewController_View_SelectionChanged_DesignerNotAvailabe", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Export completed message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ExportStoredObjectToXmlAction_Execute_ExportCompletedMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ExportStoredObjectToXmlAction_Execute_ExportCompletedMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Add to favorites.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ToolTipController_GetActiveObjectInfo_AddToFavorites {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ToolTipController_GetActiveObjectInfo_AddToFavorites", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove from favorites.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ToolTipController_GetActiveObjectInfo_RemoveFromFavorites {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjectViewController_ToolTipController_GetActiveObjectInfo_RemoveFromFavorites", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Permissions.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjects_StoredObjectControllerHandler_ThrowExceptionIfCantApplyStoredObject_No_Permissions {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_StoredObjects_StoredObjectControllerHandler_ThrowExceptionIfCantApplyStoredObject_No_Permissions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No admin permission: {0} {1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_WizardViewController_CheckSysAdmin_NoAdminPermission {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controllers_WizardViewController_CheckSysAdmin_NoAdminPermission", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Create link.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_CreateLink {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_CreateLink", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To detail view.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_ToDetailView {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_ToDetailView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to To list view.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_ToListView {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Controls_ScintillaXtraControl_SetupNotificationSystemControls_ToListView", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Actual time date time property editor tool tip.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_DateTimePropertyEditor_SetupRepositoryItem_ActualTimeDateTimePropertyEditorToolTip {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_DateTimePropertyEditor_SetupRepositoryItem_ActualTimeDateTimePropertyEditorToolTip", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid type: {0} {1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_FilteredTypePropertyEditor_IsSuitableType_InvalidType {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_FilteredTypePropertyEditor_IsSuitableType_InvalidType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No format characters: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_LabelControlEditor_GetPropertyValueAsString_NoFormatCharacters {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_LabelControlEditor_GetPropertyValueAsString_NoFormatCharacters", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wrong settings: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_LabelControlEditor_GetPropertyValueAsString_WrongSettings {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_Editors_LabelControlEditor_GetPropertyValueAsString_WrongSettings", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Log off caption.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_PromptOnExitWindowController_CanLoggOff_LogOffCaption {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_General_Win_PromptOnExitWindowController_CanLoggOff_LogOffCaption", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disable filtering.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_ChangeRangeTypeAction_SelectedItemChanged_DisableFiltering {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_ChangeRangeTypeAction_SelectedItemChanged_DisableFiltering", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid range.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_UpdateSchedulerType_InvalidRange {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_UpdateSchedulerType_InvalidRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid selection.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_UpdateSchedulerType_InvalidSelection {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_DX_Xaf_Modules_RangeControlModule_Win_Controllers_AddRangeControlViewController_UpdateSchedulerType_InvalidSelection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Business not found.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_ModelStructureExtension_CreateDefaultLayoutViewItem_BusinessNotFound {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_ModelStructureExtension_CreateDefaultLayoutViewItem_BusinessNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More days.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Days {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Days", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Months.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Months {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Months", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Periodicity.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Periodicity {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Periodicity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More weeks.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Weeks {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Weeks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to More years.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Years {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Five_More_Years", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Day {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Day", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One month.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Month {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Month", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Periodicity.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Periodicity {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Periodicity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One week.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Week {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Week", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One year.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Year {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_One_Year", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Four days.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Days {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Days", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Months.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Months {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Months", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Periodicity.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Periodicity {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Periodicity", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Four weeks.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Weeks {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Weeks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Four years.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Years {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetFloatingRecurrencePeriodText_Two_To_Four_Years", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And friday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndFriday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndFriday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And monday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndMonday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndMonday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And saturday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndSaturday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndSaturday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And sunday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndSunday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndSunday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And thursday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndThursday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndThursday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And tuesday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndTuesday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndTuesday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to And wednesday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndWednesday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_AndWednesday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get recurrence period text day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Day {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Day", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get recurrence period text days.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Days {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Days", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get recurrence period text each.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Each", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Each two to four.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EachTwoToFour", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryDay {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every hour.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryHour {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryHour", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every minute.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryMinute {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryMinute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Every one.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryOne {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_EveryOne", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Free day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_FreeDay {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_FreeDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Friday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Friday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Friday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get recurrence period text hours.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Hours {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Hours", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In last.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_InLast {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_InLast", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to In month.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_InMonth {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_InMonth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get recurrence period text last.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Last {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Last", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Minutes.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Minutes {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Minutes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Monday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Monday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Monday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Months.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Months {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Months", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Null recurrent event.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_NullRecurrentEvent {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_NullRecurrentEvent", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On friday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnFriday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnFriday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On friday wihout space.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnFridayWihoutSpace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnFridayWihoutSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On monday wihout space.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnMondayWihoutSpace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnMondayWihoutSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On monday zereo.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnMondayZereo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnMondayZereo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On saturday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSaturday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSaturday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On saturday wihout space.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSaturdayWihoutSpace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSaturdayWihoutSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On sunday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSunday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSunday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On sunday wihout space.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSundayWihoutSpace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnSundayWihoutSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On thursday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnThursday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnThursday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On thursday wihout space.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnThursdayWihoutSpace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnThursdayWihoutSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On tuesday wihout space.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnTuesdayWihoutSpace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnTuesdayWihoutSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On tuesday zero.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnTuesdayZero {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnTuesdayZero", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On wednesday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnWednesday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnWednesday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to On wednesday wihout space.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnWednesdayWihoutSpace {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OnWednesdayWihoutSpace", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneDay {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One hour.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneHour {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneHour", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One minute.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneMinute {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneMinute", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One month.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneMonth {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneMonth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One to four weeks.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneToFourWeeks {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneToFourWeeks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One week.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneWeek {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneWeek", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One work day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneWorkDay {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneWorkDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One year.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneYear {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OneYear", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ordial day in month.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OrdialDayInMonth {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OrdialDayInMonth", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Ordinal day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OrdinalDay {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_OrdinalDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Saturday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Saturday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Saturday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Sunday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Sunday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Sunday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Thursday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Thursday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Thursday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tuesday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Tuesday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Tuesday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two to four days.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourDays {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourDays", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two to four hours.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourHours {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourHours", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two to four minutes.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourMinutes {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourMinutes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two to four months.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourMonths {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourMonths", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Two to four year.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourYear {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_TwoToFourYear", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Wednesday.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Wednesday {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Wednesday", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get recurrence period text weeks.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Weeks {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Weeks", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Work day.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_WorkDay {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_WorkDay", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get recurrence period text years.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Years {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RecurrenceInfoExtension_GetRecurrencePeriodText_Years", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View not found: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_RibbonExtension_SetActiveByTypeSecurity_ViewNotFound {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_RibbonExtension_SetActiveByTypeSecurity_ViewNotFound", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Inner exception.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_InnerException {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_InnerException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get exception report message: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Message {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Message", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get exception report stack: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Stack {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Stack", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get exception report time: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Time {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Time", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get exception report type: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Type {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Type", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get exception report utc: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Utc {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Utc", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get exception report zone: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Zone {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetExceptionReport_Zone", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Active threads: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ActiveThreads {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ActiveThreads", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Active window: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ActiveWindow {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ActiveWindow", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Application {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Application", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Computer: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Computer {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Computer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Cpu time: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_CpuTime {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_CpuTime", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current user in application info: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_CurrentUserInApplicationInfo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_CurrentUserInApplicationInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get process info name: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Name {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Name", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Os version: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_OSVersion {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_OSVersion", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Physical memory used.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_PhysicalMemoryUsed {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_PhysicalMemoryUsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Priority: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Priority {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Priority", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Processor count: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ProcessorCount {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ProcessorCount", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Processor info.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ProcessorInfo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_ProcessorInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reactions: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Reactions {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Reactions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to System info.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_SystemInfo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_SystemInfo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Used memory: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_UsedMemory {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_UsedMemory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Version: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Version {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_Version", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Virtual memory used.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_VirtualMemoryUsed {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_VirtualMemoryUsed", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Virutal memory: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_VirutalMemory {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetProcessInfo_VirutalMemory", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Information: {0} {1} {2} {3} {4} {5} {6} {7} {8} {9} {10}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_Information {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_Information", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get screen info no.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_No {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_No", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Get screen info yes.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_Yes {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_GetScreenInfo_Yes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please wait message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_ProcessException_PleaseWaitMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_ProcessException_PleaseWaitMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_ProcessException_errorMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_ProcessException_errorMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_ShowReporter_Warning {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_ShowReporter_Warning", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Simultaneous change exception message.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_WinApplicationExtension_winApplication_CustomHandleException_SimultaneousChangeExceptionMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_WinApplicationExtension_winApplication_CustomHandleException_SimultaneousChangeExceptionMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to New report.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_CustomizeExportController_ExportController_ExportActionItemsCreated_NewReport {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_CustomizeExportController_ExportController_ExportActionItemsCreated_NewReport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Remove columns to the right.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_RemoveColumnsToTheRight {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_GeneralWinMainViewController_PopupMenuShowing_RemoveColumnsToTheRight", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Rename locked object.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_NamingSupportedController_RenameObjectAction_Executing_RenameLockedObject {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Controllers_NamingSupportedController_RenameObjectAction_Executing_RenameLockedObject", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logged.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Editors_ElrivioPersonLookupPropertyEditor_SetupRepositoryItem_Set_Current_Person_Logged {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Editors_ElrivioPersonLookupPropertyEditor_SetupRepositoryItem_Set_Current_Person_Logged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Logged.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Editors_PermissionPolicyUserLookupPropertyEditor_SetupRepositoryItem_Set_Current_User_Logged {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Modules_General_Win_Editors_PermissionPolicyUserLookupPropertyEditor_SetupRepositoryItem_Set_Current_User_Logged", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Records.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_2_4_Records {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_2_4_Records", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to 5 and more records.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_5AndMoreRecords {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_5AndMoreRecords", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to One record.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_OneRecord {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Kanban_XafKanbanView_GetRecordCountInString_OneRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Attention.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_SelectAll_Attention {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_SelectAll_Attention", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Selected records large.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_SelectAll_SelectedRecordsLarge {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_SelectAll_SelectedRecordsLarge", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Column id.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_ShowColumnId_ColumnId {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_ShowColumnId_ColumnId", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Enter expression.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_EnterExpression {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_EnterExpression", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Expression.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_Expression {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_Expression", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Missing property: {0} {1}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_MissingProperty {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Controls_Wrappers_BaseGridLikeWrapper_UpdateByExpression_MissingProperty", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Test application message: {0} {1} {2} {3}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_CreateApplicationWindowTemplate_TestApplicationMessage {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_CreateApplicationWindowTemplate_TestApplicationMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Template factory home.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_Home {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_Home", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor about.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_About {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_About", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Actions.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Actions {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Actions", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Appearance.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Appearance {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Appearance", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Comments.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Comments {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Comments", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Component testing.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ComponentTesting {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ComponentTesting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contacts.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Contacts {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Contacts", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Contacts ribbon.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ContactsRibbon {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ContactsRibbon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Data generators.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_DataGenerators {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_DataGenerators", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Default.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Default {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Default", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Design.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Design {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Design", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Developer.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Developer {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Developer", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Diagnostic.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Diagnostic {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Diagnostic", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Documentation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Documentation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Documentation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Documents.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Documents {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Documents", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor edit.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Edit {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Edit", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Feedback.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Feedback {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Feedback", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor file.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_File {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_File", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Filtering.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Filtering {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Filtering", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Global layouting.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_GlobalLayouting {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_GlobalLayouting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor go to.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_GoTo {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_GoTo", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor help.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Help {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Help", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Layout.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Layout {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Layout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Licensing.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Licensing {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Licensing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Localities.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Localities {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Localities", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Navigation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Navigation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Navigation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Object detail.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ObjectDetail {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ObjectDetail", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Objects creation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ObjectsCreation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ObjectsCreation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Options.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Options {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Options", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Organize.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Organize {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Organize", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Performance testing.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_PerformanceTesting {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_PerformanceTesting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor print.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Print {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Print", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Records manipulation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_RecordsManipulation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_RecordsManipulation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Records navigation.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_RecordsNavigation {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_RecordsNavigation", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reminders.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reminders {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reminders", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reporting.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reporting {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reporting", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reporting views.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ReportingViews {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ReportingViews", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Reports.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reports {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Reports", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor save.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Save {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Save", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Search.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Search {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Search", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Security model.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_SecurityModel {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_SecurityModel", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Technical support.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_TechnicalSupport {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_TechnicalSupport", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Testing.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Testing {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Testing", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor tools.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Tools {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Tools", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Tools ribbon.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ToolsRibbon {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ToolsRibbon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Update ribbon descriptor view.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_View {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_View", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View design.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewDesign {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewDesign", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View layout.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewLayout {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewLayout", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View operations.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewOperations {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewOperations", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to View ribbon.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewRibbon {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_ViewRibbon", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Watchers.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Watchers {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Watchers", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Windows.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Windows {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonDescriptor_Windows", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Visibility.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_Visibility {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_Visibility", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Window list.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_WindowList {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateRibbonForm_WindowList", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Operations.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateToolBarDescriptor_Operations {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_Templates_TemplateFactory_UpdateToolBarDescriptor_Operations", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Invalid identifier: {0}.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_UI_OpenViewAction_OpenViewAction_InvalidIdentifier {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_UI_OpenViewAction_OpenViewAction_InvalidIdentifier", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Application null exception.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_WinApplicationHelper_SetfilterCriteriaToListView_ApplicationNullException {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_WinApplicationHelper_SetfilterCriteriaToListView_ApplicationNullException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to List view null exception.
        /// </summary>
        internal static string VELTETOR_ELRIVIO_Xaf_Win_WinApplicationHelper_SetfilterCriteriaToListView_ListViewNullException {
            get {
                return ResourceManager.GetString("VELTETOR_ELRIVIO_Xaf_Win_WinApplicationHelper_SetfilterCriteriaToListView_ListViewNullException", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Type selection.
        /// </summary>
        internal static string VELTETOR_Enterprise_Xaf_Modules_General_Win_Editors_ObjectPropertyEditor_TypeSelection {
            get {
                return ResourceManager.GetString("VELTETOR_Enterprise_Xaf_Modules_General_Win_Editors_ObjectPropertyEditor_TypeSelection", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        internal static string Value {
            get {
                return ResourceManager.GetString("Value", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value copied to clipboard.
        /// </summary>
        internal static string ValueCopiedToClipboard {
            get {
                return ResourceManager.GetString("ValueCopiedToClipboard", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value does not match the predefined items.
        /// </summary>
        internal static string ValueDoesNotMatchThePredefinedItems {
            get {
                return ResourceManager.GetString("ValueDoesNotMatchThePredefinedItems", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Value must be of type.
        /// </summary>
        internal static string ValueMustBeOfType {
            get {
                return ResourceManager.GetString("ValueMustBeOfType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Values within range.
        /// </summary>
        internal static string ValuesWithinRange {
            get {
                return ResourceManager.GetString("ValuesWithinRange", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration ask for autofix configuration.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_AskForAutofixConfiguration {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_AskForAutofixConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration autofix needs manual fixes.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_AutofixNeedsManualFixes {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_AutofixNeedsManualFixes", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration config ok.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_ConfigOK {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_ConfigOK", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration configuration errors header.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_ConfigurationErrorsHeader {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_ConfigurationErrorsHeader", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration error cannot connect.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_Error_CannotConnect {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_Error_CannotConnect", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration error change message: {0} {1} {2}.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_Error_ChangeMessage {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_Error_ChangeMessage", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration error credentials are not set.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_Error_CredentialsAreNotSet {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_Error_CredentialsAreNotSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration error ldap host is not set.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_Error_LDAPHostIsNotSet {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_Error_LDAPHostIsNotSet", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration error not valid ldap authentication type.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_Error_NotValidLDAPAuthenticationType {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_Error_NotValidLDAPAuthenticationType", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Verify ldap authentication configuration not aldap configuration.
        /// </summary>
        internal static string VerifyLDAPAuthenticationConfiguration_NotALDAPConfiguration {
            get {
                return ResourceManager.GetString("VerifyLDAPAuthenticationConfiguration_NotALDAPConfiguration", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to You do not have permission to rename the selected record.
        /// </summary>
        internal static string YouDoNotHavePermissionToRenameTheSelectedRecord {
            get {
                return ResourceManager.GetString("YouDoNotHavePermissionToRenameTheSelectedRecord", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Resx.
        /// </summary>
        internal static string resx {
            get {
                return ResourceManager.GetString("resx", resourceCulture);
            }
        }
    }
}
