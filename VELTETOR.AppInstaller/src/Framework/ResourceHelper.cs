using System.ComponentModel;
using System.Resources;
using System.Windows.Forms;

namespace Installer.Framework
{
    /// <summary>
    /// Applies the resources of the current UI language to a wizard page or to a whole form.
    /// Each form and page keeps its texts and layout in its own resource file, keyed by the Name
    /// of each control it contains ("$this" for itself).
    /// </summary>
    internal static class ResourceHelper
    {
        /// <summary>
        /// Reapplies the control's own resources to it and to every control it contains. Texts a
        /// page sets in code must therefore be set after this call.
        /// </summary>
        public static void ApplyCurrentLanguageResources(Control control)
        {
            var resources = new ComponentResourceManager(control.GetType());
            try
            {
                resources.ApplyResources(control, "$this");
                ApplyToChildren(control, resources);
            }
            catch (MissingManifestResourceException)
            {
                // A control without a resource file of its own keeps what it has.
            }
        }

        /// <summary>
        /// Reapplies the form's resources, then those of every page it hosts.
        /// </summary>
        public static void ApplyCurrentLanguageResourcesToForm(Form form)
        {
            ApplyCurrentLanguageResources(form);
            ApplyToPages(form);
        }

        private static void ApplyToChildren(Control parent, ComponentResourceManager resources)
        {
            foreach (Control child in parent.Controls)
            {
                if (!string.IsNullOrEmpty(child.Name))
                {
                    resources.ApplyResources(child, child.Name);
                }

                // A page inside a form names its controls in its own resource file.
                if (child is not UserControl)
                {
                    ApplyToChildren(child, resources);
                }
            }
        }

        private static void ApplyToPages(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                if (child is UserControl page)
                {
                    ApplyCurrentLanguageResources(page);
                }

                ApplyToPages(child);
            }
        }
    }
}
