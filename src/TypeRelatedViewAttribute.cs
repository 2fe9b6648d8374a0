using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Names the type of model object that a view edits; the view is entered with the id of such an object.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class TypeRelatedViewAttribute : Attribute
	{
		private Type relatedType_;

		/// <summary>
		/// Creates the attribute.
		/// </summary>
		/// <param name="relatedType">The type of object the view edits.</param>
		public TypeRelatedViewAttribute(Type relatedType)
		{
			relatedType_ = relatedType;
		}

		/// <summary>
		/// The type of object the view edits.
		/// </summary>
		public Type RelatedType
		{
			get { return relatedType_; }
		}
	}
}
