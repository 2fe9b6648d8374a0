// STAND-IN for the licensing component's License class ("The xml license file", see
// UserConfiguration), which can't be had. It grants no package when the program starts:
// Program.Main builds it with the parameterless constructor, and nothing reads a key.
// Only a test's own call of License(PackageType) builds one that grants packages.
namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Stand-in for the licence: answers which packages are granted.
	/// </summary>
	public class License
	{
		private readonly PackageType packages_;
		private readonly bool granted_;

		/// <summary>
		/// The licence of the started program: it grants no package.
		/// </summary>
		public License()
		{
		}

		/// <summary>
		/// A licence granting the given packages; for tests only.
		/// </summary>
		public License(PackageType packages)
		{
			packages_ = packages;
			granted_ = true;
		}

		/// <summary>
		/// True if the licence grants one of the given packages.
		/// </summary>
		public bool IsPackageType(PackageType packageType)
		{
			if (!granted_)
			{
				return false;
			}
			return packageType == PackageType.Embedded ? packages_ == PackageType.Embedded : (packages_ & packageType) != 0;
		}
	}
}
