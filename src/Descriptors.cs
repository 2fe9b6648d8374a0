/*
 * Pairs a display text with an id for tree nodes and list items. DescriptorNode adds to a WinForms
 * TreeNode the id and the CommonView it belongs to, and each subclass layers flags on top:
 * validity and danger, then activity. DescriptorItem<T> wraps a name and an id of any type and
 * shows the name through ToString. Its equality goes by id alone, and it also equals a bare T
 * holding the same id, so a lookup can pass either the item or the raw id.
 */
using System;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	internal class DescriptorNode: System.Windows.Forms.TreeNode
	{
		private CommonView assocView_;
		private int id_;

		public DescriptorNode(string text, int id, CommonView assocView ):base(text)
		{
			assocView_ = assocView;
			id_ = id;
		}

		public DescriptorNode(string text, int id, CommonView assocView, int imageIndex, int selectedImageIndex ):base(text, imageIndex, selectedImageIndex)
		{
			assocView_ = assocView;
			id_ = id;
		}

		public int Id	{
			get{ return id_; }
			set{ id_ = value; }
		}

		/// <summary>
		/// Read-only; the view is set only by the constructors.
		/// </summary>
		public CommonView AssociatedView	{ get{ return assocView_; } }
	}

	internal class ValidationDescriptorNode: DescriptorNode
	{
		private bool isValid_;
		private bool isDangerous_;
		/// <summary>
		/// isDangerous defaults to false, so callers that do not mention danger get a harmless
		/// node.
		/// </summary>
		public ValidationDescriptorNode(string text, int id, bool isValid, CommonView assocView, bool isDangerous = false):base(text, id, assocView)
		{
			isValid_ = isValid;
			isDangerous_ = isDangerous;
		}

		public ValidationDescriptorNode(string text, int id, bool isValid, CommonView assocView, int imageIndex, int selectedImageIndex, bool isDangerous = false):base(text, id, assocView, imageIndex, selectedImageIndex)
		{
			isValid_ = isValid;
			isDangerous_ = isDangerous;
		}

		public bool IsValid{
			get{ return isValid_; }
			set{ isValid_ = value; }
		}

		public bool IsDangerous
		{
			get { return isDangerous_; }
			set { isDangerous_ = value; }
		}
	}


	internal class ActivationDescriptorNode : ValidationDescriptorNode
	{
		private bool isActive_;
		public ActivationDescriptorNode(string text, int id, bool isValid, bool isActive, CommonView assocView, int imageIndex, int selectedImageIndex, bool isDangerous = false):base(text, id, isValid, assocView, imageIndex, selectedImageIndex, isDangerous)
		{
			isActive_ = isActive;
		}

		public bool IsActive	{
			get{ return isActive_; }
			set{ isActive_ = value; }
		}
	}


	internal class DescriptorItem<T>
	{
		private string name_;
		private T id_;

		public DescriptorItem(string name, T id)
		{
			name_ = name;
			id_ = id;
		}

		public string Name
		{
			get{ return name_; }
			set{ name_ = value; }
		}

		/// <summary>
		/// Id has no setter, so the hash code stays fixed while Name may still change.
		/// </summary>
		public T Id
		{
			get{ return id_; }
		}

		public override string ToString()
		{
			return name_;
		}

		public override bool Equals(object obj)
		{
			// Two items with equal ids are equal even when their names differ.
			if( obj is DescriptorItem<T> )
			{
				return ((DescriptorItem<T>)obj).Id.Equals(id_);
			}

			// Also accepts a raw id value, so an item with id 5 equals a boxed 5.
			if( obj is T )
			{
				return id_.Equals(obj);
			}

			return false;
		}

		public override int GetHashCode()
		{
			// Hashes the id alone, matching Equals, which ignores the name.
			return id_.GetHashCode();
		}
	}


	internal class ValidationDescriptorItem<T>: DescriptorItem<T>
	{
		private bool isValid_;
		public ValidationDescriptorItem(string name, T id, bool isValid):base(name, id)
		{
			isValid_ = isValid;
		}

		public bool IsValid{
			get{ return isValid_; }
			set{ isValid_ = value; }
		}
	}
}
