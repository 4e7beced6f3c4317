/*
 * Wraps an NSPopUpButton whose action targets itself. NSPopUpButtonEx compares the picked index
 * with lastSelectedIndex and, only on a real change, calls the owner's OnSelectionChanged with
 * true. Setting SelectedIndex or Items raises SelectionChanged with false, while RemoveItem and
 * RemoveAllItems only resync lastSelectedIndex and raise nothing. Focus changes are forwarded to
 * GotFocus and LostFocus through a weak reference, so the native button does not keep the wrapper
 * alive.
 */
using System;
using AppKit;
using CoreGraphics;
using Foundation;
using Valsatia.Arguments;

namespace IxsaZa
{
	public class PopupButton : Control
	{
		public event EventHandler GotFocus;
		public event EventHandler LostFocus;
		public event EventHandler<ActionEventArgs> SelectionChanged;

		public PopupButton(float x, float y, float width, float height)
		{
			this.Handle = new NSPopUpButtonEx(new CGRect(x, y, width, height), this);
		}

		protected virtual void OnSelectionChanged(bool invokedByUser)
		{
			this.SelectionChanged?.Invoke(this, new ActionEventArgs(invokedByUser));
		}

		sealed class NSPopUpButtonEx : NSPopUpButton
		{
			/// <summary>
			/// This is the index last reported, or where changing the items left the selection. It
			/// lets the action ignore a re-pick of the item already selected.
			/// </summary>
			public nint lastSelectedIndex;
			readonly WeakReference<PopupButton> owner;
			
			/// <summary>
			/// Passing false for pullsDown gives a pop-up list. Target set to itself makes the
			/// action message arrive at selectionChanged:.
			/// </summary>
			public NSPopUpButtonEx(CGRect frameRect, PopupButton owner) : base(frameRect, false)
			{
				// Starting at 0 means that, once items exist and item 0 is shown, the user
				// re-picking item 0 raises nothing, while picking item 2 stores 2 and raises true.
				this.lastSelectedIndex = 0;
				this.Target = this;
				this.Action = new ObjCRuntime.Selector("selectionChanged:");
				this.owner = new WeakReference<PopupButton>(owner);
			}

			[Export("selectionChanged:")]
			public void selectionChanged(Foundation.NSObject sender)
			{
				// The user's pick is compared against the stored index, and only a differing index
				// updates it and notifies the owner.
				var newSelectedIndex = this.IndexOfSelectedItem;
				if (newSelectedIndex != lastSelectedIndex)
				{
					this.lastSelectedIndex = newSelectedIndex;
					if (owner.TryGetTarget(out var c))
						c.OnSelectionChanged(true);
				}
			}
			
			public override bool BecomeFirstResponder()
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnGotFocus();
				}

				return base.BecomeFirstResponder();
			}

			public override bool ResignFirstResponder()
			{
				if (owner.TryGetTarget(out var c))
				{
					c.OnLostFocus();
				}

				return base.ResignFirstResponder();
			}
		}

		public int SelectedIndex
		{
			get 
			{
				return (int)((NSPopUpButtonEx)this.Handle).IndexOfSelectedItem; 
			}
			// The index is stored before the event, so a later user re-pick of the same item is
			// ignored. The event is raised with false even when the value equals the current
			// selection.
			set 
			{
				((NSPopUpButtonEx)this.Handle).SelectItem(value);
				((NSPopUpButtonEx)this.Handle).lastSelectedIndex = value;
				OnSelectionChanged(false);
			}
		}

		public bool Enabled
		{
			get
			{
				return ((NSPopUpButton)this.Handle).Enabled;
			}
			set
			{
				((NSPopUpButton)this.Handle).Enabled = value;
			}
		}

		public string SelectedTitle
		{
			get
			{
				return ((NSPopUpButtonEx)this.Handle).TitleOfSelectedItem;
			}
		}

		public void AddItem(string title)
		{
			((NSPopUpButtonEx)this.Handle).AddItem(title);
		}

		public void AddItems(string[] titles)
		{
			((NSPopUpButtonEx)this.Handle).AddItems(titles);
		}

		/// <summary>
		/// The stored index is taken from whatever the control reports after removal, so later
		/// comparisons use the new position; no event is raised.
		/// </summary>
		public void RemoveItem(int index)
		{
			((NSPopUpButtonEx)this.Handle).RemoveItem(index);
			((NSPopUpButtonEx)this.Handle).lastSelectedIndex = ((NSPopUpButtonEx)this.Handle).IndexOfSelectedItem;
		}

		/// <summary>
		/// -1 matches no selection, so the first user pick after refilling differs and raises the
		/// event.
		/// </summary>
		public void RemoveAllItems()
		{
			((NSPopUpButtonEx)this.Handle).RemoveAllItems();
			((NSPopUpButtonEx)this.Handle).lastSelectedIndex = -1;
		}

		public string ToolTip
		{
			get { return ((NSPopUpButtonEx)this.Handle).ToolTip; }
			set { ((NSPopUpButtonEx)this.Handle).ToolTip = value; }
		}

		public string[] Items
		{
			get 
			{
				return ((NSPopUpButtonEx)this.Handle).ItemTitles();
			}
			set 
			{
				// Whether something was selected is captured before clearing. For example,
				// assigning two titles to an empty control leaves hasSelection false and raises
				// nothing, while replacing a populated list raises the event with false.
				var hasSelection = ((NSPopUpButtonEx)this.Handle).ItemCount > 0 && ((NSPopUpButtonEx)this.Handle).IndexOfSelectedItem >= 0;
				if (((NSPopUpButtonEx)this.Handle).ItemCount > 0)
					((NSPopUpButtonEx)this.Handle).RemoveAllItems();
				((NSPopUpButtonEx)this.Handle).AddItems(value);
				((NSPopUpButtonEx)this.Handle).lastSelectedIndex = ((NSPopUpButtonEx)this.Handle).IndexOfSelectedItem;
				if (hasSelection)
					this.OnSelectionChanged(false);
			}
		}

		public int Count
		{
			get 
			{
				return (int)((NSPopUpButtonEx)this.Handle).ItemCount; 
			}
		}

		protected virtual void OnGotFocus()
		{
			GotFocus?.Invoke(this, EventArgs.Empty);
		}

		protected virtual void OnLostFocus()
		{
			LostFocus?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Subscribers are dropped before base disposal raises Closing and disposes the native
		/// view.
		/// </summary>
		public override void Dispose()
		{
			GotFocus = null;
			LostFocus = null;
			SelectionChanged = null;
			base.Dispose();
		}
	}
}
