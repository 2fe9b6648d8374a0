/*
 * Sixteen icon identifiers numbered 0 to 15 in declaration order, Quit first.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum EmilIconType
	{
		Quit = 0,
		Save,
		Undo,
		Redo,
		PreviousView,
		NextView,
		Add,
		Edit,
		Duplicate,
		Remove,
		AddDemandIT,
		AddDemandPT,
		AddDemandPed,
		EditMode1,
		EditMode2,
		EditMode3,
	}
}
