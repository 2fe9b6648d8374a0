using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// This is a container for event emitted by Translator,
	/// bearing the language translation request
	/// </summary>
	public class TranslationEventArgs : System.EventArgs
	{
		private string phrase_;

		public TranslationEventArgs(string key)
		{
			// Phrase starts as this key and can be replaced afterwards through its setter.
			phrase_ = key;
		}

		public string Phrase
		{
			get { return phrase_; }
			set { phrase_ = value; }
		}
	}
}
