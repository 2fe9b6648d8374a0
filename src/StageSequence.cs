/*
 * Keeps an ordered list of Stage objects for a BaseObject with an id. The list is exposed
 * read-only and changed only through AddStage and RemoveStage. Clone gives the copy a new list
 * holding clones of each stage.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DRAVOLIA.Vision.Vissig
{
	[System.Serializable]
	public class StageSequence : BaseObject
	{
		#region Construction

		public StageSequence(int id)
			: base(id)
		{
		}

		#endregion

		#region Public functions

		public void AddStage(Stage stage)
		{
			stages_.Add(stage);
		}

		public void RemoveStage(Stage stage)
		{
			stages_.Remove(stage);
		}

		#endregion

		#region Public properties

		/// <summary>
		/// A read-only wrapper over the live list, so later additions and removals show through.
		/// </summary>
		public ReadOnlyCollection<Stage> Stages
		{
			get
			{
				return stages_.AsReadOnly();
			}
		}

		#endregion

		#region Overrides

		public override object Clone()
		{
			StageSequence clone = (StageSequence) base.Clone();

			clone.stages_ = new List<Stage>();
			foreach (Stage stage in stages_)
			{
				clone.stages_.Add((Stage) stage.Clone());
			}

			return clone;
		}

		#endregion

		#region Members

		private List<Stage> stages_ = new List<Stage>();

		#endregion
	}
}
