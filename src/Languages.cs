using System;

namespace DRAVOLIA.Vision.Vissig
{
	public enum Languages
	{
		/// <summary>
		/// Default is -1 and Index is 15, so neither falls in the 0 to 13 run.
		/// </summary>
		Default = -1,
		Original = 0,
		German = 1,
		English = 2,
		Spanish = 3,
		Polish = 4,
		French = 5,
		Italian = 6,
		Russian = 7,
		Hungarian = 8,
		Portugese = 9,
		LatinAmerican = 10,
		Croatian = 11,
		Mandarin = 12,
		Japanese = 13,
		Index = 15	//special language: used to view the texts ids
	}
}
