using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Names the packages of which the licence must grant one for a view to be shown.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public class RequiredPackageAttribute : Attribute
	{
		private PackageType packageType_;

		/// <summary>
		/// Creates the attribute.
		/// </summary>
		/// <param name="packageType">The packages (flags) of which one is required.</param>
		public RequiredPackageAttribute(PackageType packageType)
		{
			packageType_ = packageType;
		}

		/// <summary>
		/// The packages (flags) of which one is required.
		/// </summary>
		public PackageType PackageType
		{
			get { return packageType_; }
		}
	}
}
