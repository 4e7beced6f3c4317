/*
 * Keeps the controls that SetupControls yields as subviews of this control's view, then hands each
 * of them the parent window, activation and deactivation after this control has taken them, and
 * disposes of them before this control's own disposal.
 */
using System;
using System.Collections.Generic;
using AppKit;

namespace IxsaZa
{
	/// <summary>
	/// A control whose view holds other controls; the window, activation and disposal reach them
	/// too.
	/// </summary>
	public abstract class ContainerControl : Control
	{
		private readonly List<Control> controls = new List<Control>();

		protected void SetupControls(Func<IEnumerable<Control>> setupControls)
		{
			// The delegate runs once per call, and a second call adds more children after the
			// first ones.
			foreach (var control in setupControls())
			{
				this.Handle.AddSubview(control.Handle);
				this.controls.Add(control);
			}
		}

		internal override void SetParentWindow(Window parentWindow)
		{
			base.SetParentWindow(parentWindow);
			this.controls.ForEach(c => c.SetParentWindow(parentWindow));
		}

		internal override void Activate()
		{
			base.Activate();
			this.controls.ForEach(c => c.Activate());
		}

		internal override void Deactivate()
		{
			base.Deactivate();
			this.controls.ForEach(c => c.Deactivate());
		}

		public override void Dispose()
		{
			this.controls.ForEach(c => c.Dispose());
			base.Dispose();
		}
	}
}
