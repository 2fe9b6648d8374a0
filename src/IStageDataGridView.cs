/*
 * Internal contract for changing a stage's activation for one signal group, returning a bool.
 */
namespace DRAVOLIA.Vision.Vissig
{
	internal interface IStageDataGridView
	{
		bool ChangeStageActivation(Stage stage, int signalGroupId, StageActivation activation);
	}
}
