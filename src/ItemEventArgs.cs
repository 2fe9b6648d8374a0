using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Event data of the item events a view raises (item added, changed, removed,
	/// selection and validity of an item): names the item, or its type and id.
	/// </summary>
	public class ItemEventArgs : EventArgs
	{
		private object item_;
		private Type itemType_;
		private int id_;
		private bool isValid_ = true;

		/// <summary>
		/// Event data for an item that has been added, changed or removed.
		/// </summary>
		/// <param name="item">The item; null if several or unknown items are concerned.</param>
		public ItemEventArgs(object item)
		{
			item_ = item;
			if (item != null)
			{
				itemType_ = item.GetType();
			}
			BaseObject baseObject = item as BaseObject;
			if (baseObject != null)
			{
				id_ = baseObject.Id;
			}
		}

		/// <summary>
		/// Event data for the item of the given type and id (e.g. the item to be selected).
		/// </summary>
		/// <param name="itemType">Type of the item.</param>
		/// <param name="id">Id of the item; 0 stands for all items of the type.</param>
		public ItemEventArgs(Type itemType, int id)
		{
			itemType_ = itemType;
			id_ = id;
		}

		/// <summary>
		/// Event data for the validity of the item of the given type and id.
		/// </summary>
		/// <param name="itemType">Type of the item.</param>
		/// <param name="id">Id of the item; 0 stands for all items of the type.</param>
		/// <param name="isValid">True if the item is valid.</param>
		public ItemEventArgs(Type itemType, int id, bool isValid)
		{
			itemType_ = itemType;
			id_ = id;
			isValid_ = isValid;
		}

		/// <summary>
		/// The item; null if only its type and id are known, or if several items are concerned.
		/// </summary>
		public object Item
		{
			get { return item_; }
		}

		/// <summary>
		/// The type of the item; null if unknown.
		/// </summary>
		public Type ItemType
		{
			get { return itemType_; }
		}

		/// <summary>
		/// The id of the item; 0 stands for all items of the type.
		/// </summary>
		public int Id
		{
			get { return id_; }
		}

		/// <summary>
		/// True if the item is valid.
		/// </summary>
		public bool IsValid
		{
			get { return isValid_; }
		}
	}
}
