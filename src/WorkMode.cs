/*
 * Work modes; Professional is zero and is therefore the default value.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum WorkMode
	{
		Professional = 0,
		Simple,
	}
}
