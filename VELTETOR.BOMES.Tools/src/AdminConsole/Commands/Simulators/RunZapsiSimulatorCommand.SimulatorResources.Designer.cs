namespace VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators;

#pragma warning disable


#pragma warning restore

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal class SimulatorResources
{
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal SimulatorResources()
    {
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
        get
        {
            if ((resourceMan == null))
            {
                resourceMan = new global::System.Resources.ResourceManager("VELTETOR.BOMES.Tools.AdminConsole.Commands.Simulators.SimulatorResources", typeof(SimulatorResources).Assembly);
            }
            return resourceMan;
        }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
        get
        {
            return resourceCulture;
        }
        set
        {
            resourceCulture = value;
        }
    }

    internal static string Zapsi_Analog_Txt
    {
        get
        {
            return ResourceManager.GetString("Zapsi_Analog_Txt", resourceCulture);
        }
    }
    
    internal static string Zapsi_Digital_Txt
    {
        get
        {
            return ResourceManager.GetString("Zapsi_Digital_Txt", resourceCulture);
        }
    }
}
