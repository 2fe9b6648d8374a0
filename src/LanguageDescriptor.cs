/*
 * Holds one language's enum value alongside a short and a long name, all three settable after
 * construction; the configuration code compares ShortName case-insensitively to map text back to a
 * Languages value.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public class LanguageDescriptor
	{
		private Languages language_;
		private string shortName_;
		private string longName_;

		public LanguageDescriptor(Languages language, string shortName, string longName)
		{
			language_ = language;
			shortName_ = shortName;
			longName_ = longName;
		}

		public Languages Language
		{
			get { return language_; }
			set { language_ = value; }
		}

		public string ShortName
		{
			get { return shortName_; }
			set { shortName_ = value; }
		}

		public string LongName
		{
			get { return longName_; }
			set { longName_ = value; }
		}

	}
}
