/*
 * Loads language metadata through a supplied ADO wrapper and reads cache and release-mode settings
 * by property name and configuration id.
 */
using VELTETOR.Data;
using System;


namespace VELTETOR.Enterprise.Xpo.DirectQuery
{
    public interface IDirectQueryExecutor
    {
        LanguageMetadata LoadLanguage(IAdoWrapper customAdoWrapper);

        bool IsModelCacheEnabled(string propertyName, Guid generalConfigurationId);
        byte GetApplicationReleaseMode(string propertyName, Guid generalConfigurationId);
    }
}
