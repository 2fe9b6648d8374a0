using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// A stage: a state of the junction in which some signal groups are activated (green), some are
	/// deactivated and the rest are of no concern (unknown).
	/// </summary>
	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class Stage : BaseObject
	{
		#region Members

		private SortedDictionary<int, StageActivation> activations_ = new SortedDictionary<int, StageActivation>();

		#endregion

		#region Construction

		/// <summary>
		/// Creates a stage without signal group activations.
		/// </summary>
		/// <param name="id">The id of the stage.</param>
		public Stage(int id)
			: base(id)
		{
		}

		#endregion

		#region Public functions

		/// <summary>
		/// Sets the activation of a signal group in this stage (replacing the one it had).
		/// </summary>
		/// <param name="signalGroupId">The id of the signal group.</param>
		/// <param name="activation">The activation of the signal group.</param>
		public void AddSignalGroupActivation(int signalGroupId, StageActivation activation)
		{
			activations_[signalGroupId] = activation;
		}

		/// <summary>
		/// Removes the activation of a signal group from this stage.
		/// </summary>
		/// <param name="signalGroupId">The id of the signal group.</param>
		public void RemoveSignalGroupActivation(int signalGroupId)
		{
			activations_.Remove(signalGroupId);
		}

		/// <summary>
		/// Returns the activation of a signal group in this stage.
		/// </summary>
		/// <param name="signalGroupId">The id of the signal group.</param>
		/// <returns>The activation; <see cref="StageActivation.Unknown"/> if the stage has none for the signal group.</returns>
		public StageActivation GetSignalGroupActivation(int signalGroupId)
		{
			StageActivation activation;
			if (!activations_.TryGetValue(signalGroupId, out activation))
			{
				return StageActivation.Unknown;
			}
			return activation;
		}

		/// <summary>
		/// Returns the activations of this stage by signal group id.
		/// </summary>
		/// <returns>The activations (the stage's own dictionary).</returns>
		public IDictionary<int, StageActivation> GetSignalGroupActivations()
		{
			return activations_;
		}

		/// <summary>
		/// Checks whether this stage corresponds to the given signal group activations (e.g. those at the begin
		/// or end of an interstage program): each given activation must equal the stage's one.
		/// </summary>
		/// <param name="activations">The activations by signal group id.</param>
		/// <param name="ignoreUnknown">If true, an unknown activation (on either side) matches any other.</param>
		/// <returns>True if the stage corresponds.</returns>
		public bool CorrespondsTo(IDictionary<int, StageActivation> activations, bool ignoreUnknown)
		{
			foreach (KeyValuePair<int, StageActivation> pair in activations)
			{
				StageActivation activation = GetSignalGroupActivation(pair.Key);
				if (activation == pair.Value)
				{
					continue;
				}
				if (ignoreUnknown && (activation == StageActivation.Unknown || pair.Value == StageActivation.Unknown))
				{
					continue;
				}
				return false;
			}
			return true;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Whether this is a pseudo stage: no signal group is activated in it, so it takes no time
		/// of its own in a stage sequence.
		/// </summary>
		public bool IsPseudoStage
		{
			get
			{
				foreach (StageActivation activation in activations_.Values)
				{
					if (activation == StageActivation.On)
					{
						return false;
					}
				}
				return true;
			}
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Copies the stage with its own signal group activations.
		/// </summary>
		/// <returns>The copy.</returns>
		public override object Clone()
		{
			Stage clone = (Stage) base.Clone();
			clone.activations_ = new SortedDictionary<int, StageActivation>(activations_);
			return clone;
		}

		#endregion
	}
}
