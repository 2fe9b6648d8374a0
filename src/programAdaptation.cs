/*
 * Improves a stage based signal program step by step from simulation results.
 * IsOptimizationPossible checks the license and the program type, stores a clone of the program
 * under Id 0 as the best-so-far copy, and starts a fresh optimization.log. Each DoOptimizationStep
 * scores the working program with the strategy's FitnessComputation and replaces copy 0 when the
 * score is better. Unless the search ends, it then uses the InterstageSelector's best and worst
 * interstage pairs to move interstages for the next simulation. StopOptimization puts copy 0 back
 * under the original program id. Selectors and fitness rules both come from OptimizationStrategy.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Collections;
using System.IO;


namespace DRAVOLIA.Vision.Vissig
{
	#region Support for Interstage Selection

	/// <summary>
	/// Picks the entry to treat as best and the one to treat as worst from the aggregated results
	/// of each interstage. Both implementations here return null for an empty dictionary.
	/// </summary>
	abstract class InterstageSelector
	{
		public abstract SignalStatePair GetBestInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram);
		public abstract SignalStatePair GetWorstInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram);
	}

	class DefaultInterstageSelector : InterstageSelector
	{
		/// <summary>
		/// The lowest Fitness wins, and ties keep the first entry met because the test is strict.
		/// The result is null only for an empty dictionary or when no Fitness is below
		/// double.MaxValue.
		/// </summary>
		public override SignalStatePair GetBestInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram)
		{
			SignalStatePair result = null;

			double fitness = double.MaxValue;
			foreach (KeyValuePair<SignalStatePair, AggregatedSimulationResult> entry in results)
			{
				if (entry.Value.Fitness < fitness)
				{
					result = entry.Key;
					fitness = entry.Value.Fitness;
				}
			}
			return result;
		}
		public override SignalStatePair GetWorstInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram)
		{
			SignalStatePair result  = null;
			bool            isOver  = false;
			double          fitness = 0.0;
			foreach (KeyValuePair<SignalStatePair, AggregatedSimulationResult> entry in results)
			{
				AggregatedSimulationResult simulationResult = entry.Value;
				// Overloaded entries outrank non-overloaded ones: the first overloaded entry
				// replaces a non-overloaded pick, and within the same overload state the higher
				// Fitness wins. Example: A(not overloaded, 5), B(overloaded, 1), C(not overloaded,
				// 9) yields B. A non-overloaded entry with Fitness 0 or below is never picked.
				if ((simulationResult.IsOverloaded == isOver && fitness < entry.Value.Fitness) ||
					(simulationResult.IsOverloaded && !isOver))
				{
					result = entry.Key;
					fitness = entry.Value.Fitness;
					isOver = simulationResult.IsOverloaded;
				}
			}
			return result;
		}
	}

	class ThroughputOptimizedInterstageSelector : InterstageSelector
	{
		/// <summary>
		/// Same lowest-Fitness rule as the default selector.
		/// </summary>
		public override SignalStatePair GetBestInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram)
		{
			SignalStatePair result = null;

			double fitness = double.MaxValue;
			foreach (KeyValuePair<SignalStatePair, AggregatedSimulationResult> entry in results)
			{
				if (entry.Value.Fitness < fitness)
				{
					result = entry.Key;
					fitness = entry.Value.Fitness;
				}
			}
			return result;
		}
		public override SignalStatePair GetWorstInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram)
		{
			SignalStatePair result = null;
			bool isOver = false;
			double fitness = 0.0;
			foreach (KeyValuePair<SignalStatePair, AggregatedSimulationResult> entry in results)
			{
				AggregatedSimulationResult simulationResult = entry.Value;
				// Until an overloaded entry is met, the highest Fitness wins. After that, only
				// overloaded entries can replace the pick, and they are ranked by Count instead of
				// Fitness. Example: A(not overloaded, Fitness 5), B(overloaded, Count 3),
				// C(overloaded, Count 7) yields C.
				if (isOver)
				{
					if (simulationResult.IsOverloaded == isOver && fitness < entry.Value.Count)
					{
						result = entry.Key;
						fitness = entry.Value.Count;
					}
				}
				else
				{
					if (simulationResult.IsOverloaded == isOver && fitness < entry.Value.Fitness)
					{
						result = entry.Key;
						fitness = entry.Value.Fitness;
					}
					else if (simulationResult.IsOverloaded)
					{
						result = entry.Key;
						fitness = entry.Value.Count;
						isOver = true;
					}

				}
			}
			return result;
		}
	}
	#endregion // Support for Interstage Selection

	#region Classes to determine fitness and comparing an after- and initial-signalProgram
	/// <summary>
	/// ComputeFitness sets a program's Fitness and VehicleCount from the controller's simulation
	/// results. DoOptimizationStep reads Compare's result as follows: 1 means the new program
	/// replaces the best, -1 ends the search, and 0 keeps searching.
	/// </summary>
	abstract class FitnessComputation
	{
		public abstract void ComputeFitness(SignalControl signalControl, SignalGroupBasedSignalProgram signalProgram);
		public abstract int Compare(SignalGroupBasedSignalProgram bestSignalProgram, SignalGroupBasedSignalProgram newSignalProgram);
	}


	#region Class Empirical
	class MeanFitnessComputation : FitnessComputation
	{
		public override void ComputeFitness(SignalControl signalControl, SignalGroupBasedSignalProgram signalProgram)
		{
			double result = 0;
			int count = 0;

			foreach (KeyValuePair<int, SimulationResult> entry in signalControl.Optimization.SimulationResults)
			{
				result += entry.Value.Fitness;
				count += entry.Value.VehicleCount;
			}

			signalProgram.VehicleCount = count;
			// Fitness is the summed fitness of all results divided by their summed vehicle count,
			// rounded to six decimals. For example, a fitness sum of 120 over 40 vehicles gives
			// 3.0. With zero vehicles the double division yields infinity or NaN, not an
			// exception.
			signalProgram.Fitness = Math.Round(result / count, 6);
		}
		public override int Compare(SignalGroupBasedSignalProgram bestSignalProgram, SignalGroupBasedSignalProgram newSignalProgram)
		{
			// Lower Fitness is better. A missing best program is always replaced, and so is one
			// with Fitness 0, such as the copy IsOptimizationPossible creates. Example: with best
			// 4.0, a new 5.2 gives (5.2-4.0)/4.0 = 0.3 > 0.25, so -1, while a new 4.8 gives 0.2,
			// so 0.
			if (bestSignalProgram == null ||
				bestSignalProgram.Fitness == 0 ||
				newSignalProgram.Fitness < bestSignalProgram.Fitness)
			{
				return 1;
			}
			if (newSignalProgram.Fitness == 0 ||
				0.25 < (newSignalProgram.Fitness - bestSignalProgram.Fitness) / bestSignalProgram.Fitness)
			{
				return -1;
			}

			return 0;
		}
	}
	#endregion // Class Empirical


	#region Class Length of Queue simple
	class CountOfVehiclesFitnessComputation : FitnessComputation
	{
		public override void ComputeFitness(SignalControl signalControl, SignalGroupBasedSignalProgram signalProgram)
		{
			double result = 0;
			int count = 0;

			foreach (KeyValuePair<int, SimulationResult> entry in signalControl.Optimization.SimulationResults)
			{
				result += entry.Value.Fitness;
				count += entry.Value.VehicleCount;
			}

			signalProgram.VehicleCount = count;
			signalProgram.Fitness = Math.Round(result / count, 6);
		}
		public override int Compare(SignalGroupBasedSignalProgram bestSignalProgram, SignalGroupBasedSignalProgram newSignalProgram)
		{
			// A higher VehicleCount wins, and equal counts fall back to the lower Fitness.
			if (bestSignalProgram == null ||
				bestSignalProgram.Fitness == 0 ||
				bestSignalProgram.VehicleCount < newSignalProgram.VehicleCount ||
				(newSignalProgram.VehicleCount == bestSignalProgram.VehicleCount && newSignalProgram.Fitness < bestSignalProgram.Fitness))
			{
				return 1;
			}
			// Because && binds tighter than ||, a new Fitness of 0 alone gives -1. Otherwise both
			// 25% ratios, count and fitness, must hold together.
			if (newSignalProgram.Fitness == 0 ||
				0.25 < (double)(newSignalProgram.VehicleCount - bestSignalProgram.VehicleCount) / bestSignalProgram.VehicleCount &&
				0.25 < (newSignalProgram.Fitness - bestSignalProgram.Fitness) / bestSignalProgram.Fitness)
			{
				return -1;
			}

			return 0;
		}
	}
	#endregion // Class Length of Queue simple

	#region Class fuzzy Length of Queue 
	class FuzzyCountOfVehiclesFitnessComputation : FitnessComputation
	{
		public override void ComputeFitness(SignalControl signalControl, SignalGroupBasedSignalProgram signalProgram)
		{
			double result = 0;
			int count = 0;

			foreach (KeyValuePair<int, SimulationResult> entry in signalControl.Optimization.SimulationResults)
			{
				result += entry.Value.Fitness;
				count += entry.Value.VehicleCount;
			}

			signalProgram.VehicleCount = count;
			signalProgram.Fitness = Math.Round(result / count, 6);
		}
		public override int Compare(SignalGroupBasedSignalProgram bestSignalProgram, SignalGroupBasedSignalProgram newSignalProgram)
		{
			if (bestSignalProgram == null ||
				bestSignalProgram.Fitness == 0)
			{
				return 1;
			}

			// The tolerance band is 25 vehicles as a fraction of the best count, capped at 10%.
			// For example, 500 vehicles gives min(0.05, 0.10) = 0.05, and 100 vehicles gives 0.10.
			double bestVehicleCountFitness = Math.Min(25.0 / bestSignalProgram.VehicleCount, 0.10);
			double comperativeVehicleCountFitness = (double)(newSignalProgram.VehicleCount - bestSignalProgram.VehicleCount) / bestSignalProgram.VehicleCount;
			// A relative count gain above the band replaces the best outright, and within the band
			// the lower Fitness decides. Example with best 500: a new 530 gives 0.06 > 0.05, so 1,
			// while a new 510 gives 0.02, so Fitness decides.
			bool isExceedingNegativeLimit = (bestVehicleCountFitness < comperativeVehicleCountFitness);
			bool isInsideLimit = (Math.Abs(comperativeVehicleCountFitness) < bestVehicleCountFitness);
			if (isExceedingNegativeLimit ||
				(isInsideLimit && newSignalProgram.Fitness < bestSignalProgram.Fitness))
			{
				return 1;
			}
			// Ends the search when the new Fitness is 0, the vehicle count drops by more than 25%,
			// or Fitness rises by more than 25%.
			if (newSignalProgram.Fitness == 0 ||
				comperativeVehicleCountFitness < -0.25 ||
				0.25 < (newSignalProgram.Fitness - bestSignalProgram.Fitness) / bestSignalProgram.Fitness)
			{
				return -1;
			}

			return 0;
		}
	}
	#endregion


	#endregion // Classes to determine fitness and comparing an after- and initial-signalProgram




	public class SignalControlOptimizationComputation
	{
		#region Fields
		SignalControl signalControl_;
		Configuration configuration_;
		Form parent_;
		License license_;
		#endregion

		#region Constructors
		public SignalControlOptimizationComputation(SignalControl signalControl, Configuration configuration, Form parent, License license)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
			parent_ = parent;
			license_ = license;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Must run before the first DoOptimizationStep. It resets Steps and stores at Id 0 a clone
		/// with Fitness 0, which every Compare here replaces on the first step. It shows an error
		/// box and returns false when license_.IsPackageType rejects Full | Epics or when the
		/// program is not a StageProgram.
		/// </summary>
		public bool IsOptimizationPossible()
		{
			if (!license_.IsPackageType(PackageType.Full | PackageType.Epics))
			{
				MessageBox.Show(parent_, string.Format(Translator.Translate("No appropriate license found to optimize signal programs on signal controller {0}."), signalControl_.Id), Translator.Translate("Vissig"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			signalControl_.Optimization.Steps = 0;

			StageProgram program = signalControl_.GetSignalProgram(signalControl_.Optimization.SignalProgramId) as StageProgram;
			if (program == null)
			{
				MessageBox.Show(parent_, string.Format(Translator.Translate("Signal program {0} is not a stage based signal program. The optimization only works for stage based signal programs."), signalControl_.Optimization.SignalProgramId), Translator.Translate("Vissig"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}

			// Reset the fitness so that it will be overwritten with the next simulation
			program.Fitness = 0.0;

			// Create a copy of the best signalprogram with Id 0 for new simulation
			StageProgram copyProgram = (StageProgram)program.Clone();
			copyProgram.Id = 0;
			// Drops any copy left from an earlier run before the fresh clone is added under the
			// same Id.
			signalControl_.RemoveSignalProgram(0);
			signalControl_.AddSignalProgram(copyProgram);

			// Each run's log starts with only the header row.
			ResetSimulationResultFile();
			return true;
		}
		#endregion

		#region Private methods
		/// <summary>
		/// Overwrites optimization.log in the current working directory with the tab-separated
		/// header. Any exception is swallowed, so a logging failure does not stop the optimization.
		/// </summary>
		private void ResetSimulationResultFile()
		{
			try
			{
				StreamWriter writer = new StreamWriter("optimization.log", false);
				writer.WriteLine(string.Format("Current fitness\tCurrent count of vehicles\tCurrent count of steps\tBest fitness\tBest count of vehicles\tCurrent cycle time\tCurrent switching times"));
				writer.Close();
			}
			catch{}
		}
		/// <summary>
		/// Appends one tab-separated row whose first six columns match the header. For a
		/// StageProgram, the row ends with the interstages as State:Time joined by '-&gt;'.
		/// </summary>
		private void WriteSimulationResultToFile(SignalGroupBasedSignalProgram bestSignalProgram, SignalGroupBasedSignalProgram newSignalProgram)
		{
			try
			{
				StreamWriter writer = new StreamWriter("optimization.log", true);
				writer.Write(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t", newSignalProgram.Fitness,
							  newSignalProgram.VehicleCount, signalControl_.Optimization.Steps,
							  bestSignalProgram.Fitness, bestSignalProgram.VehicleCount,
							  newSignalProgram.CycleTime));
				StageProgram stageProgram = newSignalProgram as StageProgram;
				if (stageProgram != null)
				{
					bool first = true;
					foreach (SignalStatePair pair in stageProgram.Interstages)
					{
						if (first)
						{
							first = false;
						}
						else
						{
							writer.Write("->");
						}
						writer.Write(pair.State.ToString() + ":" + pair.Time.ToString());
					}
				}
				writer.WriteLine("");
				writer.Close();
			}
			catch { }
		}
		/// <summary>
		/// Builds one aggregated result per interstage pair. For each pair it asks the interstage
		/// program which stages are active at its end, then adds the simulation result of every
		/// stage whose activation is not Off. A duplicate key would make Dictionary.Add throw.
		/// </summary>
		Dictionary<SignalStatePair, AggregatedSimulationResult> GetAggregateSimulationResults(StageProgram program)
		{
			Dictionary<SignalStatePair, AggregatedSimulationResult> pairs = new Dictionary<SignalStatePair, AggregatedSimulationResult>();
			foreach (SignalStatePair pair in program.Interstages)
			{
				Dictionary<int, StageActivation> activations = signalControl_.GetInterstageProgram(pair.State).GetStageActivationsAtEnd(signalControl_, configuration_);
				AggregatedSimulationResult result = OptimizationStrategy.CreateAggregatedSimulationResult();
				foreach (KeyValuePair<int, StageActivation> entry in activations)
				{
					if (StageActivation.Off != entry.Value)
					{
						result.AddResult(signalControl_.Optimization.GetSimulationResult(entry.Key), program);
					}
				}
				pairs.Add(pair, result);
			}
			return pairs;
		}
		SignalStatePair GetBestInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram)
		{
			return OptimizationStrategy.GetInterstageSelector().GetBestInterstageItem(results, signalProgram);
		}
		SignalStatePair GetWorstInterstageItem(Dictionary<SignalStatePair, AggregatedSimulationResult> results, BaseSignalProgram signalProgram)
		{
			return OptimizationStrategy.GetInterstageSelector().GetWorstInterstageItem(results, signalProgram);
		}
		#endregion // Private methods

		#region Public methods
		/// <summary>
		/// Runs one step of the search. It scores the working program from the last simulation,
		/// keeps it as copy 0 when Compare returns 1, and then moves interstages for the next
		/// simulation. It returns true with ContinueOptimization false when the search ends, and
		/// true with it set to true when a move was made. It returns false when no move was
		/// possible or the program is not a StageProgram.
		/// </summary>
		public bool DoOptimizationStep()
		{
			StageProgram program = signalControl_.GetSignalProgram(signalControl_.Optimization.SignalProgramId) as StageProgram;
			// These are the values reported when the step ends without a move.
			signalControl_.Optimization.Quality = -1;
			signalControl_.Optimization.ContinueOptimization = false;
			if (program == null)
			{
				MessageBox.Show(parent_, string.Format(Translator.Translate("Signal program {0} is not a stage based signal program. The optimization only works for stage based signal programs."), signalControl_.Optimization.SignalProgramId), Translator.Translate("Vissig"), MessageBoxButtons.OK, MessageBoxIcon.Error);
				return false;
			}
			// Sorted before aggregation and before the in-order walks below, which use the
			// Interstages order to choose which pairs to move.
			program.SortInterstages();
			bool result = false;

			// Steps counts the steps since the last improvement: an improvement resets it to 0,
			// and the tenth step in a row without one ends the search.
			signalControl_.Optimization.Steps++;
			Dictionary<SignalStatePair, AggregatedSimulationResult> pairs = GetAggregateSimulationResults(program);
				// Must run before Compare, which reads program.Fitness and VehicleCount.
				OptimizationStrategy.GetFitnessComputation().ComputeFitness(signalControl_, program);
			SignalGroupBasedSignalProgram bestProgram = signalControl_.GetSignalProgram(0);

			int compareResult = OptimizationStrategy.GetFitnessComputation().Compare(bestProgram, program);

			// On improvement the step counter restarts, and a clone of the working program becomes
			// the new copy 0.
			if (compareResult > 0)
			{
				// Found a better optimization !
				signalControl_.Optimization.Steps = 0;
				signalControl_.RemoveSignalProgram(0);
				bestProgram = (SignalGroupBasedSignalProgram)program.Clone();
				bestProgram.Id = 0;
				signalControl_.AddSignalProgram(bestProgram);
			}
			else if (signalControl_.Optimization.Steps == 10 ||
				compareResult < 0)
			{
				signalControl_.Optimization.ContinueOptimization = false;
				return true;
			}

			WriteSimulationResultToFile(bestProgram, program);

			// Retries until a move succeeds. A best pair that cannot be moved is dropped from the
			// candidates and the selection repeats. If the dictionary empties, the method returns
			// false.
			while (!result && pairs.Count != 0)
			{
				SignalStatePair pair = GetWorstInterstageItem(pairs, program);
				SignalStatePair bestPair = GetBestInterstageItem(pairs, program);
				// A null from either selector ends the search, with the current Fitness as
				// Quality.
				if (bestPair == null || pair == null)
				{
					signalControl_.Optimization.Quality = program.Fitness;
					signalControl_.Optimization.ContinueOptimization = false;
					return true;
				}
				if (!program.IsMovingPossible(signalControl_, bestPair, true))
				{
					// this interstageItem can not be removed at the current location, so try the next item
					pairs.Remove(bestPair);
				}
				else
				{
					// Move interstage with greatest count of stages and with biggest fitness
					List<SignalStatePair> removeAfterBestPair = new List<SignalStatePair>();
					bool foundBestPair = false;
					// Walks Interstages in order and collects every pair after the best pair, up
					// to and including the worst pair. For example, order A,B,C,D with best B and
					// worst D collects C,D. If the worst pair comes first or is the best pair
					// itself, the walk breaks before the best pair is seen.
					foreach (SignalStatePair p in program.Interstages)
					{
						if (foundBestPair)
						{
							removeAfterBestPair.Add(p);
						}
						if (p == pair)
						{
							// Found worst pair, so break
							break;
						}
						foundBestPair |= (p == bestPair);
					}
					if (!foundBestPair)
					{
						// Somehow we can not delete interstage, so delete it in front of the worst pair
						foundBestPair = true;
						// The fallback walk adds the pairs before the worst pair and skips from
						// the worst pair to the best pair. It resumes adding after the best pair,
						// and the worst pair is appended last. For example, A,B,C,D,E with worst B
						// and best D yields A,E,B.
						foreach (SignalStatePair p in program.Interstages)
						{
							foundBestPair &= (p != pair);
							if (foundBestPair)
							{
								removeAfterBestPair.Add(p);
							}
							else if (p == bestPair)
							{
								foundBestPair = true;
							}
						}
						removeAfterBestPair.Add(pair);
					}
					// Moves run in list order, so in the fallback the worst pair moves last.
					foreach (SignalStatePair p in removeAfterBestPair)
					{
						// Delete interstage form bestPair with bestPair, do not add constraints
						program.MoveInterstageItem(signalControl_, p, false, false);
					}
                    // Quality is the Fitness computed earlier in this step for the working
                    // program, and ContinueOptimization true marks that a move was made.
                    signalControl_.Optimization.Quality = program.Fitness;
					signalControl_.Optimization.ContinueOptimization = true;
					result = true;
				}
			}
			return result;
		}
		/// <summary>
		/// Replaces the program under the original SignalProgramId with copy 0, the best program
		/// found, and gives it that id. It returns false without changes when copy 0 is missing or
		/// not a StageProgram.
		/// </summary>
		public bool StopOptimization(bool cancelOptimization)
		{
			StageProgram currentSignalProgram = signalControl_.GetSignalProgram(0) as StageProgram;
			if (currentSignalProgram == null)
			{
				return false;
			}
			signalControl_.RemoveSignalProgram(0);
			int signalProgramId = signalControl_.Optimization.SignalProgramId;

			signalControl_.RemoveSignalProgram(signalProgramId);
			currentSignalProgram.Id = signalProgramId;
			signalControl_.AddSignalProgram(currentSignalProgram);
			signalControl_.Optimization.Steps = 0;
			return true;
		}
		#endregion
	}

}
