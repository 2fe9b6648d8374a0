/*
 * Cursor kinds named like EditMode members but numbered differently: Cut is 0 here, 4 there.
 */
namespace DRAVOLIA.Vision.Vissig
{
	public enum EmilCursorType
	{
		Cut = 0,
		Move,
		MoveState,
		ChangeSize
	}
}
