/*
 * Describes one module by its name, a settable active flag and a caption function. The caption
 * function is evaluated again on every GetCaption call, so the caption is recomputed each time.
 */
using VELTETOR.Enterprise.BusinessModelling;
using VELTETOR.Enterprise.Xaf.Localization;
using System;

namespace VELTETOR.Enterprise.Xaf.Modules
{
    public class ElrivioXafModule
    {
        public bool IsActive { get; set; }
        public string ModuleName { get; set; }
        public Func<string> ModuleCaption { get; }

        public ElrivioXafModule(string moduleName, Func<string> moduleCaption)
        {
            ModuleName = moduleName;
            ModuleCaption = moduleCaption;
        }

        public string GetCaption()
        {
            return ModuleCaption();
        }

        public string GetInactiveMessage()
        {
            var caption = GetCaption();
            // Inserts the caption as the first argument of the localized inactive-module format
            // string.
            return string.Format(LocalizationResource.Module0IsNotActive, caption);
        }
    }
}
