/*
 * Loads one language's phrases from a text file beside the executing assembly into a single shared
 * instance and answers lookups through the static Translate. Initialize must run first; until then
 * Translate hands the key back unchanged. Each lookup first raises TranslationRequired so a
 * handler can supply the text, and only if the handler leaves the phrase equal to the key is the
 * loaded dictionary consulted. The Languages property can read just the language header through a
 * temporary instance that it discards afterwards. ReadNewPhrases parses a second file of the same
 * format and writes a report comparing it with the loaded phrases.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using System.IO;

namespace DRAVOLIA.Vision.Vissig
{
  public class Translator
  {
    /// <summary>
    /// Shared by every static member; null until Initialize, and the Languages getter puts it back
    /// to null after its temporary use.
    /// </summary>
    private static Translator instance_ = null;

    private Languages language_ = Vissig.Languages.English;
    /// <summary>
    /// Holds phrases for language_ only; when a key appears more than once in the file the first
    /// text is kept, because later duplicates are skipped.
    /// </summary>
    private Dictionary<string, string> phrases_ = new Dictionary<string, string>();
    // language descriptors of the read languages
    private Dictionary<Languages, LanguageDescriptor> languages_ = new Dictionary<Languages, LanguageDescriptor>();

    private Translator( Languages language )
    {
      this.language_ = language;
    }

    /// <summary>
    /// Callers may run before Initialize, so a missing instance returns the key itself instead of
    /// throwing.
    /// </summary>
    public static string Translate( string key )
    {
      // This is sometimes not yet initialized when called from other dlls
      if( instance_ != null )
        return instance_.GetTranslated( key );
      else
        return key;
    }

    public static string DoBalanceTranslation( string key )
    {
      return Translate( key );
    }
    
    /// <summary>
    /// Example: with no handler attached and phrases_ holding "Save" -&gt; "Speichern", the phrase
    /// stays equal to the key, so the dictionary gives "Speichern"; a key found nowhere comes back
    /// as is.
    /// </summary>
    public string GetTranslated( string key )
    {
      // New event raised:
      TranslationEventArgs args = new TranslationEventArgs( key );
      OnTranslationRequired( args );
      string phrase = args.Phrase;

      if( phrase.Equals( key ))
      {
        if( !phrases_.TryGetValue( key, out phrase ))
          phrase = key;
      }
      return phrase;
    }

    /// <summary>
    /// Any earlier instance is replaced even if reading fails, and LanguageHasChanged is raised
    /// regardless of the result, so listeners may see an instance with no phrases.
    /// </summary>
    public static bool Initialize( Languages lang )
    {
      instance_ = new Translator( lang );
      bool result = instance_.ReadPhrases( false );

      OnLanguageHasChanged( new EventArgs() );

      return result;
    }
    
    public static bool IsInitialized
    {
      get
      {
        return instance_ != null;
      }
    }

    /// <summary>
    /// Without an instance, a temporary one with Default reads only the header and is dropped, so
    /// IsInitialized stays false; null means the file could not be opened or its header was
    /// invalid.
    /// </summary>
    public static ICollection<LanguageDescriptor> Languages
    {
      get
      {
        if( instance_ == null )
        {
          instance_ = new Translator( Vissig.Languages.Default );
          if( !instance_.ReadPhrases( true ))
            return null;
          ICollection<LanguageDescriptor> temp = instance_.languages_.Values;
          instance_ = null;
          return temp;
        }
        return instance_.languages_.Values;
      }
    }

    /// <summary>
    /// Same file layout as ReadPhrases, but this header loop only validates the language lines, so
    /// the check below relies on languages_ having been filled by an earlier ReadPhrases.
    /// </summary>
    private bool ReadNewPhrases()
    {
      // call the Location instead of CodeBase because the dll should be in the same directory than the vissig.dll:
      string path = Assembly.GetExecutingAssembly().Location;
      // Cuts the path at the last backslash and keeps that separator, so the file names below are
      // appended to the directory.
      path = path.Substring( 0, path.LastIndexOf( "\\" ) + 1 );
      SortedDictionary<string, string> completeEnglish = new SortedDictionary<string, string>();
      string filename = path + @"vissig_literals_neu.txt";
      StreamReader r = null;
      try
      {
        r = new StreamReader( filename );
      }
      catch
      {
        return false;
      }
      try
      {
        string s = r.ReadLine();
        if( s != "DRAVOLIA VISION-EMIL" )
          return false;

        s = r.ReadLine();
        if( s != "Dictionary" )
          return false;

        s = r.ReadLine(); // dictionary name
        s = r.ReadLine(); // number of languages
        int n;
        if( !int.TryParse( s, out n ))
          return false;
        // Runs n times, since i steps 3n, 3n-3, …, 3; for n = 2 it consumes six lines, one triple
        // per language.
        for( int i = 3 * n; i > 0; i -= 3 )
        {
          s = r.ReadLine(); // language number
          int l;
          if( !int.TryParse( s, out l ))
            return false;
          r.ReadLine(); // language abbreviation
          r.ReadLine(); // language name
        }
        if( language_ != Vissig.Languages.Original && !languages_.ContainsKey( language_ ))
          return false;

        string key = null;
        while( !r.EndOfStream )
        {
          s = r.ReadLine(); // key or .NET number
          int netId;
          if( !int.TryParse( s, out netId ))
            return false;
          Languages id = (Languages)netId;

          s = r.ReadLine(); // the phrase or Languages type

          if( id == Vissig.Languages.Original )
          {
            key = s;
          }
          else if( language_ == id )
          {
            s = s.Replace( @"\012", "\n" );
            s = s.Replace( @"\\", @"\" );
            s = s.Replace( @"\n", "\n" );
            s = s.Replace( @"""""", @"""" );
            s = s.Replace( "\\\t", "\t" );
            s = s.Replace( @"\""", @"""" );
 
            // Duplicate keys keep their first text, matching how phrases_ is filled.
            if( !completeEnglish.ContainsKey( key ))
            {
              completeEnglish.Add( key, s );
            }
          }
        }
      }
      catch
      {
        return false;
      }
      finally
      {
        try
        {
          r.Close();
        }
        catch
        { // already closed
        }
      }

      // now check which literals are missing and write it to a new internal txt file
      SortedDictionary<string, string> missingOldLiterals = new SortedDictionary<string, string>();
      // first the keys which are not int the old code:
      foreach( string key in completeEnglish.Keys )
      {
        // Keys present in the new file but absent from the loaded phrases.
        if( !phrases_.ContainsKey( key ))
        {
          missingOldLiterals.Add( key, completeEnglish[key] );
        }
      }

      // second the keys which are not int the new code (i.e. where should be added a translation):
      SortedDictionary<string, string> missingNewLiterals = new SortedDictionary<string, string>();
      SortedDictionary<string, string> wrongTranslation = new SortedDictionary<string, string>();
      SortedDictionary<string, string> wrongTranslationOld = new SortedDictionary<string, string>();
      SortedDictionary<string, string> commonTranslation = new SortedDictionary<string, string>();
      foreach( string key in phrases_.Keys )
      {
        // Keys only in the loaded phrases go to missingNewLiterals; shared keys are split by
        // whether the two texts are equal.
        if( !completeEnglish.ContainsKey( key ))
          missingNewLiterals.Add( key, phrases_[key] );
        else
        {
          if( completeEnglish[key] != phrases_[key] )
          {
            wrongTranslation.Add( key, completeEnglish[key] );
            wrongTranslationOld.Add( key, phrases_[key] );
          }
          else
            commonTranslation.Add( key, completeEnglish[key] );
        }
      }

      // write the keys to the new txt file:
      StreamWriter w = new StreamWriter( path + language_.ToString() + "_literals_neu.txt" );
      // Every section lists the keys alone, then the keys with their texts, each field ending in
      // "~~".
      w.WriteLine( "Missing in old literals:\nKeys:" );
      foreach( string key in missingOldLiterals.Keys )
      {
        w.WriteLine( key + "~~" );
      }

      w.WriteLine( "\nKeys+Values:" );
      foreach( string key in missingOldLiterals.Keys )
      {
        w.WriteLine( key + "~~" + completeEnglish[key] + "~~" );
      }

      w.WriteLine( "\n\nMissing in new literals:\nKeys:" );
      foreach( string key in missingNewLiterals.Keys )
      {
        w.WriteLine( key + "~~" );
      }

      w.WriteLine( "\nKeys+Values:" );
      foreach( string key in missingNewLiterals.Keys )
      {
        w.WriteLine( key + "~~" + phrases_[key] + "~~" );
      }

      w.WriteLine( "\n\nWrong translations in new literals:\nKeys:" );
      foreach( string key in wrongTranslation.Keys )
      {
        w.WriteLine( key + "~~" );
      }

      w.WriteLine( "\nKeys+Values:" );
      foreach( string key in wrongTranslation.Keys )
      {
        // For differing translations the new file's text comes first, then the loaded one.
        w.WriteLine( key + "~~" + completeEnglish[key] + "~~" + phrases_[key] + "~~" );
      }

      w.WriteLine( "\n\nCommon translations in both literals:\nKeys:" );
      foreach( string key in commonTranslation.Keys )
      {
        w.WriteLine( key + "~~" );
      }

      w.WriteLine( "\nKeys+Values:" );
      foreach( string key in commonTranslation.Keys )
      {
        w.WriteLine( key + "~~" + phrases_[key] + "~~" );
      }
      w.Close();
      return true;
    }

    /// <summary>
    /// The file starts with a signature line, "Dictionary", a name, a language count and one
    /// number/abbreviation/name triple per language, then pairs of lines: an id and a text. An
    /// Original id makes the text the current key; a text for language_ is unescaped and stored
    /// under that key; other languages are skipped. A non-numeric id line ends reading with false
    /// and keeps the phrases stored so far.
    /// </summary>
    private bool ReadPhrases( bool readOnlyLanguages )
    {
      // call the Location instead of CodeBase because the dll should be in the same directory than the vissig.dll:
      string path = Assembly.GetExecutingAssembly().Location;
      path = path.Substring( 0, path.LastIndexOf( Path.DirectorySeparatorChar ) + 1 );

      string filename = path + @"vissig_literals.txt";
      StreamReader r = null;
      try
      {
        r = new StreamReader( filename );
      }
      catch
      {
        return false;
      }
      // Default is always registered before parsing, so an instance built with Default passes the
      // language check further down.
      languages_.Clear();
      languages_.Add( Vissig.Languages.Default, new LanguageDescriptor( Vissig.Languages.Default, "DEF", "Default" ));
      try
      {
        string s = r.ReadLine();
        if( s != "DRAVOLIA VISION-EMIL" )
          return false;

        s = r.ReadLine();
        if( s != "Dictionary" )
          return false;

        s = r.ReadLine(); // dictionary name
        s = r.ReadLine(); // number of languages
        int n;
        if( !int.TryParse( s, out n ))
          return false;
        for( int i = 3 * n; i > 0; i -= 3 )
        {
          s = r.ReadLine(); // language number
          int l;
          if( !int.TryParse( s, out l ))
            return false;
          // A header language number that repeats, or that equals Default, makes Add throw, which
          // the catch turns into false.
          Languages language = (Languages)l;
          string abbreviation = r.ReadLine(); // language abbreviation
          string name = r.ReadLine();         // language name
          languages_.Add( language, new LanguageDescriptor( language, abbreviation, name ));
        }

        // Original needs no header entry; any other language must be listed, or reading stops
        // before any phrase is loaded.
        if( language_ != Vissig.Languages.Original && !languages_.ContainsKey( language_ ))
          return false;

        // The Languages getter stops here, once the descriptors are known.
        if( readOnlyLanguages )
          return true;

        string key = null;
        while( !r.EndOfStream )
        {
          s = r.ReadLine(); // key or .NET number
          int netId;
          if( !int.TryParse( s, out netId ))
            return false;
          Languages id = (Languages)netId;

          s = r.ReadLine(); // the phrase or Languages type

          if( id == Vissig.Languages.Original )
          {
            key = s;
          }
          else if( language_ == id )
          {
            // Order matters: a file text a\\nb first becomes a\nb and then a real line break, and
            // "" turns into a single quote.
            s = s.Replace( @"\012", "\n" );
            s = s.Replace( @"\\", @"\" );
            s = s.Replace( @"\n", "\n" );
            s = s.Replace( @"""""", @"""" );
            s = s.Replace( "\\\t", "\t" );
            s = s.Replace( @"\""", @"""" );
 
            // If a language line comes before any Original line, key is still null and ContainsKey
            // throws, so the method returns false.
            if( !phrases_.ContainsKey( key ))
            {
              phrases_.Add( key, s );
            }
          }
        }
      }
      catch
      {
        return false;
      }
      finally
      {
        try
        {
          // Runs after the early returns inside the try as well, so the reader gets closed on
          // every path once it has been opened.
          r.Close();
        }
        catch
        { // already closed
        }
      }
      return true;
    }

    /// <summary>
    /// Public static fields; handlers receive the current instance, or null, as the sender.
    /// </summary>
    public static EventHandler LanguageHasChanged;
    public static TranslationEventHandler TranslationRequired;

    protected static void OnLanguageHasChanged( EventArgs e )
    {
      if ( LanguageHasChanged != null ) 
      {
        LanguageHasChanged( instance_, e );
      }
    }

    protected static void OnTranslationRequired( TranslationEventArgs e )
    {
      if ( TranslationRequired != null ) 
      {
        // Handlers may set Phrase on e; GetTranslated reads it back once they return.
        TranslationRequired( instance_, e );
      }
    }
  }
}
