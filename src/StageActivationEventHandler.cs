/*
 * Internal handler signature for stage activation changes, taking StageActivationChangedEventArgs.
 */
namespace DRAVOLIA.Vision.Vissig
{
	internal delegate void StageActivationChangedEventHandler(object sender, StageActivationChangedEventArgs activation);
}
