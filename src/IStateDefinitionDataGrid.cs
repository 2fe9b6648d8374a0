/*
 * Internal generic callback for a new state at a grid row and column, returning a bool.
 */
namespace DRAVOLIA.Vision.Vissig
{
	internal interface IStateDefinitionDataGrid<T>
	{
		bool OnStateChanged(int row, int column, T newState);
	}

}
