/*
 * Document transfer button on a bar template: upload and download flags, create, show or hide,
 * icon refresh, and a click event; disposable.
 */
using System;
using DevExpress.ExpressApp.Templates;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using Font = System.Drawing.Font;

namespace VELTETOR.Enterprise.Xaf.Win.Templates
{
	public interface IDocumentTransferTemplate:IDisposable
	{
		bool IsUploading { get; set; }

		bool IsDownloading { get; set; }

		void SetTransferButtonVisibility(BarItemVisibility visibility);

		void RenewTransferIconState();

		void CreateTransferButton();

		event EventHandler<EventArgs> OnTransferIconsClicked;
	}
}
