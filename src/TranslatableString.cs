using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// This is a class that translates the string in its ToString override. 
	/// The translations are TranslationEvents emitted by the global instance 
	/// of a Translator class. You'll be able to move those instances within 
	/// a collection an d still be able to change language setting on Translator 
	/// for translation of strings. Since this class checks if the string was 
	/// changed by the user or not, it will always update to the current 
	/// language of Translator.
	/// </summary>
	/// <remarks>
	/// an easy way to treat future-translatable strings in your project:
	/// <code>
	/// _X(str) == new TranslatableString(str);
	/// </code>
	/// </remarks>
	public class TranslatableString
	{
		/// <summary>
		/// stores the string to be displayed before being translated
		/// </summary>
		private string origPhrase_;

		/// <summary>
		/// the constructor with the string to be displayed as parameter
		/// </summary>
		/// <param name="origPhrase">the string to be displayed</param>
		public TranslatableString(string origPhrase)
		{
			// The phrase is stored untranslated; ToString translates it on every call, so the text
			// follows the Translator's current language.
			origPhrase_ = origPhrase;	
		}

		/// <summary>
		/// ToString is the method that gets called when the string is supposed to be displayed
		/// </summary>
		/// <returns>translated string</returns>
		public override string ToString()
		{
			// start the translation
			return Translator.Translate(origPhrase_);
		}

		/// <summary>
		/// same as equals in actual string representation
		/// </summary>
		/// <param name="obj">the TranslatableString to be compared</param>
		/// <returns>true if equal</returns>
		public override bool Equals(object obj)
		{
			// Anything that is not a TranslatableString, including a plain string, compares
			// unequal.
			TranslatableString tmp = obj as TranslatableString;
			if (tmp == null)
			{
				return false;
			}
			// Equality and hashing use only the untranslated phrase, so they stay stable when the
			// language changes and instances can serve as dictionary keys.
			return origPhrase_.Equals(tmp.origPhrase_);
		}

		/// <summary>
		/// hashcode of actual string representation
		/// </summary>
		/// <returns>hashcode of the string the class holds as origin phrase</returns>
		public override int GetHashCode()
		{
			return origPhrase_.GetHashCode();
		}

	}
}
