using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ExpressApp.Model;
using DevExpress.ExpressApp.Utils;
using DevExpress.ExpressApp.Win.Core;
using DevExpress.Utils.DPI.Internal;
using VELTETOR.Enterprise.Xaf.Win.Templates.Forms;

namespace VELTETOR.Enterprise.Xaf.Win.Templates.StateManagement
{
	/// <summary>
	/// Class responsible for loading and saving of <seealso cref="System.Windows.Forms.Form"/>'s size
	/// </summary>
	internal class ElrivioFormStateAndBoundsManager
	{
		/// <summary>
		/// Initializes a new instance
		/// </summary>
		public ElrivioFormStateAndBoundsManager()
		{

		}

		/// <summary>
		/// Saves a <seealso cref="Form"/>'s size using the provided <seealso cref="SettingsStorage"/> instance.
		/// </summary>
		/// <param name="form">The form to save the size for</param>
		/// <param name="storage">The storage used to hold the size of the provided <paramref name="form"/></param>
		public void Save(Form form, SettingsStorage storage)
		{
			//in general we do not save the maximised form,
			//but instead save the size of the form in normal state (or 'size before maximising occurred')
			if (form.WindowState == FormWindowState.Normal)
			{
				// The same size mode must be used by SetFormSize on load. Otherwise a saved client
				// size would be applied as an outer size, or the other way round.
				var size = FormStateAndBoundsManager.SizeSavingMode == SizeSavingMode.ClientSize ? form.ClientSize : form.DesktopBounds.Size;

				int width = size.Width;
				int height = size.Height;

				if (form is IScaleDpiProvider dpiProvider)
				{
					// The size is stored at 100% scale. For example, 1500 pixels at 150% is saved
					// as 1000 and becomes 1250 at 125%.
					width = dpiProvider.ScaleDPI.DeScaleHorizontal(size.Width);
					height = dpiProvider.ScaleDPI.DeScaleVertical(size.Height);
				}

				//save the size independent of the current DPI
				storage.SaveOption("", "Width", width.ToString());
				// Nothing is saved while the form is minimised or maximised, so the last normal
				// size is kept.
				storage.SaveOption("", "Height", height.ToString());
			}
		}

		/// <summary>
		/// Fetches the current screen we are located at. Default value is the primary screen.
		/// </summary>
		private Screen GetScreenFromCurrentCursorPosition()
		{
			// Looks for the screen under the cursor. If that fails for any reason, the primary
			// screen is used.
			try
			{
				return Screen.FromPoint(Cursor.Position);
			}
			catch
			{
				return Screen.PrimaryScreen;
			}
		}

		/// <summary>
		/// Loads a <seealso cref="Form"/>'s size using the provided <seealso cref="SettingsStorage"/> instance.
		/// </summary>
		/// <param name="form">The form to load the size for</param>
		/// <param name="storage">The storage used to hold the positions of the provided <paramref name="form"/></param>
		public void Load(Form form, SettingsStorage storage)
		{
			var targetScreen = GetScreenFromCurrentCursorPosition();

			// A form with an AutoScaleBaseSize but no usable AutoScaleMode is switched to Font
			// scaling.
			if(form.AutoScaleBaseSize != Size.Empty)
			{
				if(form.AutoScaleMode == AutoScaleMode.None || form.AutoScaleMode == AutoScaleMode.Inherit)
				{
					form.AutoScaleMode = AutoScaleMode.Font;
				}
			}

			// -1 is the "not stored" sentinel.
			var width = storage.LoadIntOption("", "Width", -1);
			var height = storage.LoadIntOption("", "Height", -1);

			//in case we didn't find any saved size, we keep the form's current size
			if(width == -1 && height == -1)
			{
				// Only returns when both values are missing. If just one is missing, the -1 falls
				// through to the default below.
				return;
			}

			//since we are always setting a size and location, we need to use manual form start position mode
			form.StartPosition = FormStartPosition.Manual;

			//if we go from maximised to normal, the position can be 0,0 which is not good at all
			width = width <= 0 ? 500 : width;
			height = height <= 0 ? 400 : height;

			if (form is IScaleDpiProvider dpiProvider)
			{
				// Scaling needs a window handle. Before one exists, the size is applied after
				// creation through BeginInvoke, so it runs after the handle-creation code has
				// finished.
				if(form.IsHandleCreated)
				{
					SetFormSizeCore(targetScreen, form, width, height, dpiProvider);
				}
				else
				{
					form.HandleCreated += (s, e) =>
					{
						form.BeginInvoke(new Action(() =>
						{
							SetFormSizeCore(targetScreen, form, width, height, dpiProvider);
						}));
					};
				}

				return;
			}


			SetFormSizeCore(targetScreen, form, width, height, null);
		}

		private void SetFormSizeCore(Screen targetScreen, Form form, int width, int height, IScaleDpiProvider? dpiProvider)
		{
			if(dpiProvider != null)
			{
				// Converts the DPI-neutral stored size back to the current DPI before it is
				// clamped.
				width = dpiProvider.ScaleDPI.ScaleHorizontal(width);
				height = dpiProvider.ScaleDPI.ScaleVertical(height);
			}

			//the form's bounds cannot be bigger than the current screen's working area,
			//therefore we restrict it to screen's size
			if (targetScreen.WorkingArea.Width < width)
				width = targetScreen.WorkingArea.Width;

			//the form's bounds cannot be bigger than the current screen's working area,
			//therefore we restrict it to screen's size
			if (targetScreen.WorkingArea.Height < height)
				height = targetScreen.WorkingArea.Height;

			// The size is clamped to the working area before it is applied, so a size saved on a
			// larger screen still fits.
			SetFormSize(form, new Size(width, height));
			form.Location = new Point(targetScreen.WorkingArea.Left + (targetScreen.WorkingArea.Width - form.Width) / 2, targetScreen.WorkingArea.Top + (targetScreen.WorkingArea.Height - form.Height) / 2);

			// The main form is always maximised, so its stored size only matters once it is
			// restored.
			if (form is MainRibbonForm)
			{
				//always maximise the main form when loading the setting
				form.WindowState = FormWindowState.Maximized;
			}
		}

		private void SetFormSize(Form form, Size size)
		{
			if (FormStateAndBoundsManager.SizeSavingMode == SizeSavingMode.ClientSize)
			{
				form.ClientSize = size;
			}
			else
			{
				form.Size = size;
			}
		}
	}
}
