/*
 * HTML content control that turns link presses into application URI handling. A mouse-down on a
 * link element records the target and marks the event handled. While a target is pending,
 * OnMouseUp and OnMouseClick skip base processing, and the click passes the link to the
 * application's HandleApplicationUri.
 */
using System.ComponentModel.Design;
using System.Windows.Forms;
using DevExpress.ExpressApp;
using DevExpress.Utils.Html;
using VELTETOR.Enterprise.IO.UriProtocol;
using VELTETOR.Enterprise.Xaf.Win;
using VELTETOR.Utils;

namespace VELTETOR.Enterprise.Xaf.Win.Editors.Html;

public class ElrivioHtmlContentControl : DevExpress.XtraEditors.HtmlContentControl
{

	#region Properties

	public BaseWinApplication? Application { get; private set; }

	#endregion


	#region CTOR
	public ElrivioHtmlContentControl() : base()
	{
		Dock = DockStyle.Fill;
		ElementMouseDown += ElrivioHtmlContentControl_ElementMouseDown;
	}
	#endregion


	public void Setup( BaseWinApplication application )
	{
		Application = application;
	}

	#region event handling
	private string? _linkToHandle;
	private void ElrivioHtmlContentControl_ElementMouseDown( object? sender, DxHtmlElementMouseEventArgs e )
	{
		// Nothing is recorded until Setup supplies an application, which is why OnMouseClick can
		// dereference Application.
		if ( Application != null && e.HitInfo is not null && e.HitInfo.InLink && !string.IsNullOrWhiteSpace( e.HitInfo.Href ) )
		{
			if ( e.MouseArgs is DevExpress.Utils.DXMouseEventArgs mouseArgs ) mouseArgs.Handled = true;
			e.CancelBubble = true;
			e.SuppressOwnerEvent = true;
			// Protocol-relative links get the registered URL protocol prepended, so "://open"
			// becomes that protocol followed by "://open".
			if ( e.HitInfo.Href.StartsWith( "://" ) ) _linkToHandle = ApplicationUri.GetRegisteredUrlProtocol() + e.HitInfo.Href;
			else _linkToHandle = e.HitInfo.Href;
		}
	}

	protected override void OnMouseDown( MouseEventArgs e )
	{
		// Cleared before base processing so that each press starts with no pending link.
		_linkToHandle = null;
		base.OnMouseDown( e );
	}
	protected override void OnMouseUp( MouseEventArgs e )
	{
		if ( _linkToHandle == null ) base.OnMouseUp( e );
	}
	protected override void OnMouseClick( MouseEventArgs e )
	{
		if ( _linkToHandle == null ) base.OnMouseClick( e );
		else Application!.ToElrivioXafApplication().HandleApplicationUri( _linkToHandle );
	}

	#endregion event handling
}
