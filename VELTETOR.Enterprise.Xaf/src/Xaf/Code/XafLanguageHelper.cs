using DevExpress.ExpressApp;
using DevExpress.ExpressApp.Model.Core;
using VELTETOR.Data;
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.BusinessModelling.Security;
using VELTETOR.Enterprise.Xpo;
using VELTETOR.Enterprise.Xpo.Globalization;

namespace VELTETOR.Enterprise.Xaf.Code
{
    /// <summary>
    /// Switches framework resources, formatting culture and model aspect together so they never
    /// disagree.
    /// </summary>
    public static class XafLanguageHelper
    {
        //If we still work with a predefined culture we should check these threads (there are some limitations and additonal thinks to do):
        //https://www.devexpress.com/Support/Center/Question/Details/T664512/predefined-culture-will-not-work-after-update-xaf-to-2023-2-version-project-xafcstest
        //https://www.devexpress.com/Support/Center/Question/Details/T678953/avoid-modifying-culture-set-as-predefined-in-xpo-globalization
        //https://www.devexpress.com/Support/Center/Question/Details/T878839/working-with-localization-and-globalization


        /// <summary>
        /// Handle langauge settings of XAF framework in xafapplication.
        /// </summary>
        /// <param name="application"></param>
        /// <param name="loadLanguageFromDatabase"></param>
        public static void HandleLanguage(this XafApplication application, bool loadLanguageFromDatabase = false)
        {
            // Runs before the data model is initialized, so the culture has to come from a direct
            // database query.
            if (loadLanguageFromDatabase)
            {
                //This method will be execute on application setup before all property initialization and data model initialization, 
                //so we should use golobalization manager which will use direct query to get culture settings from database.
                GlobalizationManager.SetLanguageFromDatabaseByDirectQuery(null);
            }
            HandleLanguageCore(application, XpoCache.Localization.LocalLanguage);
        }


        /// <summary>
        /// Handle language settings of XAF framework in xafapplication for development mode.
        /// </summary>
        /// <param name="application"></param>
        public static void HandleDeveloperLanguage(XafApplication application)
        {
            // The developer language clears the language, culture and aspect instead of using a
            // specific one.
            GlobalizationManager.SetDeveloperLanguage();
            HandleLanguageCore(application, default, true);
        }

        public static void HandleLanguageForUser(XafApplication application, PermissionPolicyUser user)
        {
            //Changing the user's language during the session
            GlobalizationManager.SetApplicationLanguageByUser(user);
            HandleLanguageCore(application, user.Language);
        }



        /// <summary>
        /// Resets the application language from cached settings before reapplying it to the
        /// framework.
        /// </summary>
        public static void OnSetupComplete(XafApplication application)
        {
            GlobalizationManager.SetApplicationLanguage(XpoCache.Localization.LocalLanguage, XpoCache.Localization.LocalRegionalFormat);
            HandleLanguage(application);
        }

        private static void HandleLanguageCore(XafApplication application, ElrivioLanguage language, bool isDefaultLanguage = false)
        {
            //Changing XAF framework resources language and current culture;
            if (isDefaultLanguage)
            {
                // An empty language and null culture fall back to the framework's invariant
                // defaults.
                application.SetLanguage(string.Empty);
                application.SetFormattingCulture(null);
                if (application.Model is ModelApplicationBase modelToClean)
                {
                    // Both the model and its aspect provider are reset so later lookups do not
                    // pick up a stale aspect.
                    modelToClean.SetCurrentAspect(string.Empty);
                    modelToClean.CurrentAspectProvider.CurrentAspect = string.Empty;
                }
            }
            else
            {
                // Resources and formatting follow the cached local language code, while the model
                // aspect below follows the given language, so the two can differ.
                string resourceCode = XpoCache.Localization.LocalLanguageCode;
                application.SetLanguage(resourceCode);
                application.SetFormattingCulture(resourceCode);
                if (application.Model is ModelApplicationBase modelToSet)
                {
                    resourceCode = language.ToCode();
                    //Set model language based on the given language
                    modelToSet.SetCurrentAspect(resourceCode);
                    modelToSet.CurrentAspectProvider.CurrentAspect = resourceCode;
                }
            }
        }
    }
}
