/*
 * Keeps a browser-like history of visited views, each a CommonView plus an id, with index_
 * pointing at the current entry. AddView appends after the current entry and drops any forward
 * entries; Undo and Redo move the index and raise ViewRequired so a listener can show that entry.
 * The list starts empty with index 0, so CanUndo and CanRedo stay false until two views are added.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	//
	// Simple help class to realize forward- and backward navigation
	//
	//-------------------------------------------------------------------------------
	public class ViewItem
	{
		private CommonView view_;
		private int id_;

		public ViewItem(CommonView view, int id)
		{
			view_ = view;
			id_ = id;
		}

		public CommonView View
		{
			get { return view_; }
			set { view_ = value; }
		}

		public int Id
		{
			get { return id_; }
			set { id_ = value; }
		}

		public override bool Equals(object obj)
		{
			ViewItem i = obj as ViewItem;
			// Both the id and the view must match.
			return (i != null && id_.Equals(i.id_) && view_.Equals(i.view_));
		}

		public override int GetHashCode()
		{
			return ("ViewItem: " + id_.ToString() + ", " + view_.GetHashCode().ToString()).GetHashCode();
		}
	}



	public class ViewEventArgs : EventArgs
	{
		private ViewItem item_;

		public ViewEventArgs(ViewItem item)
		{
			item_ = item;
		}

		public ViewItem Item
		{
			get { return item_; }
		}
	}



	public class ViewProcessor
	{
		private List<ViewItem> views_ = new List<ViewItem>();
		private int index_ = 0;

		public event ViewEventHandler ViewRequired;

		public ViewProcessor() { }

		public void AddView(ViewItem item)
		{
			// index_ equals Count only while the list is empty.
			if (index_ != views_.Count)
			{
				// Adding the current entry again is ignored, leaving the history unchanged.
				if (item.Equals(views_[index_]))
				{
					return;
				}
				if (index_ + 1 < views_.Count)
				{
					// Drops every entry after index_: with 5 entries at index 1, entries 4, 3 and
					// 2 go before the append, leaving 3 entries at index 2.
					for (int i = views_.Count - 1; index_ < i; i--)
					{
						views_.RemoveAt(i);
					}
				}
			}
			views_.Add(item);
			index_ = views_.Count - 1;
		}

		public void Redo()
		{
			if (index_ + 1 < views_.Count)
			{
				index_++;
				// The index moves before the event, so a handler that calls AddView with the same
				// item hits the duplicate check and keeps the forward history.
				this.OnViewRequired(new ViewEventArgs(views_[index_]));
			}
		}

		public void Undo()
		{
			if (index_ != 0)
			{
				index_--;
				this.OnViewRequired(new ViewEventArgs(views_[index_]));
			}
		}

		public bool CanUndo()
		{
			return 0 < index_;
		}

		public bool CanRedo()
		{
			return index_ + 1 < views_.Count;
		}

		protected virtual void OnViewRequired(ViewEventArgs e)
		{
			if (this.ViewRequired != null)
			{
				this.ViewRequired(this, e);
			}
		}
	}
}
