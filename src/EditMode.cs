/*
 * Editing modes; Undefined is zero, so an unset value reads as Undefined.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum EditMode
	{
		Undefined = 0,
		Move,
		MoveState,
		ChangeSize,
		Cut
	}
}
