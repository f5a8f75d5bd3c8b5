// ReSharper disable InconsistentNaming

namespace VELTETOR.Enterprise.Xaf.Win.Editors ;

using System.Drawing ;
using System.Runtime.CompilerServices ;
using System.Windows.Forms ;
using DevExpress.ExpressApp ;
using DevExpress.Utils ;
using DevExpress.XtraBars.Ribbon ;
using DevExpress.XtraEditors ;
using Utils ;

/// <summary>
/// Represents a set of WindowsFormsSettings options to customize the application
/// </summary>
public class ElrivioWindowsFormsOptions

{

	/// <summary>
	/// Gets a default <seealso cref="ElrivioWindowsFormsOptions" /> instance
	/// </summary>
	public static ElrivioWindowsFormsOptions Default { get ; } = new () ;

	/// <summary>
	/// Indicates whether or not to support high DPI
	/// </summary>
	public bool UsePerMonitorDpiAware { get ; set ; }
	/// <summary>
	/// Defines the Form's default font name
	/// </summary>
	public string FontName { get ; set ; } = "Segoe UI" ;
	/// <summary>
	/// Specifies the size of the font for standard text within a control or form
	/// </summary>
	public float DefaultFontSize { get ; set ; } = 9f ;
	/// <summary>
	/// Specifies the default font size for printing directly from controls
	/// </summary>
	public float PrintFontSize { get ; set ; } = 8.5f ;
	/// <summary>
	/// Specifies the size of the font within menus.
	/// </summary>
	public float MenuFontSize { get ; set ; } = 10f ;
	/// <summary>
	/// Specifies the default style for a RibbonControl.
	/// </summary>
	public DefaultRibbonControlStyle DefaultRibbonControlStyle { get ; set ; } = DefaultRibbonControlStyle.Office2019 ;
	/// <summary>
	/// Specifies the item panel appearance for a RibbonControl.
	/// </summary>
	public RibbonItemPanelStyle RibbonItemPanelStyle { get ; set ; } = RibbonItemPanelStyle.ColoredBorder ;

}

/// <summary>
/// Represents a static service to configure a <seealso cref="WindowsFormsApplication" /> instance
/// </summary>
public static class ElrivioWindowsFormsSettings

{

	/// <summary>
	/// Method configures base Windows Forms settings
	/// </summary>
	/// <param name="options">Represents a set of Windows Forms settings options</param>
	public static void SetupDefault(ElrivioWindowsFormsOptions? options = null)

	{

		// Base technologies
		Application.EnableVisualStyles() ;
		// Windows Forms only accepts this before the first window is created, so SetupDefault must
		// run before any form.
		Application.SetCompatibleTextRenderingDefault(false) ;

		// Framework settings
		options ??= ElrivioWindowsFormsOptions.Default ;
		// A null options argument falls back to the shared Default instance, so changes to Default
		// affect every call made without options.
		FrameworkSettings.DefaultSettingsCompatibilityMode = FrameworkSettingsCompatibilityMode.Latest ;

		WindowsFormsSettings.DefaultSettingsCompatibilityMode = SettingsCompatibilityMode.Latest ;

		// The DPI mode is chosen once here, before any window exists. Per-monitor awareness is
		// opt-in.
		if(options.UsePerMonitorDpiAware) WindowsFormsSettings.SetPerMonitorDpiAware() ;
		else WindowsFormsSettings.SetDPIAware() ;

		// WindowsFormsSettings - Common
		WindowsFormsSettings.UseDXDialogs          = DefaultBoolean.True ;
		// Dialogs and default icons come from the DevExpress library instead of the system.
		WindowsFormsSettings.AllowDefaultSvgImages = DefaultBoolean.True ;

		// WindowsFormsSettings - Common - UI/UX fixes
		WindowsFormsSettings.AutoCorrectForeColor  = DefaultBoolean.True ;
		// Pixel scrolling and desktop scroll bars replace row-by-row and touch-style scrolling.
		WindowsFormsSettings.AllowPixelScrolling   = DefaultBoolean.True ;
		WindowsFormsSettings.ScrollUIMode          = ScrollUIMode.Desktop ;

		// WindowsFormsSettings - Fonts
		WindowsFormsSettings.DefaultFont      = new Font(options.FontName, options.DefaultFontSize) ;
		// All three fonts share one family. With the default options they are Segoe UI at 9 pt
		// (main), 8.5 pt (print) and 10 pt (menus).
		WindowsFormsSettings.DefaultPrintFont = new Font(options.FontName, options.PrintFontSize) ;
		WindowsFormsSettings.DefaultMenuFont  = new Font(options.FontName, options.MenuFontSize) ;

		// WindowsFormsSettings - Themes
		WindowsFormsSettings.DefaultRibbonStyle  = options.DefaultRibbonControlStyle ;
		// The ribbon style and item panel style apply to ribbons created after this call.
		WindowsFormsSettings.RibbonItemPanelStyle = options.RibbonItemPanelStyle ;

	}

}
