/*
 * Reads a phase-times CSV and an optional timing-plans CSV for one intersection and builds a
 * signal control from them: signal groups with dummy detectors and demands, stages laid out by
 * barrier and ring, an intergreen matrix, interstage programs and stage programs. CheckFiles has
 * to run first, because it sorts the files by their header line and stores the paths and the
 * intersection id that the readers check rows against. DoImport then stores the signal control and
 * configurations in fields that every helper uses, and runs the phase import, stage building,
 * intergreens, interstages, pruning and timing plans in that order. The BRP codes collected during
 * the phase import drive the stage layout, the column count expected in timing plans and the order
 * of splits. Times read in seconds are stored in milliseconds.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	public class SpinnakerImporter
	{
		private string phaseTimesFile_ = "";
		private string timingPlansFile_ = "";
		private string intersectionId_ = "";
		/// <summary>
		/// One code per vehicle signal group, in column order, so index j belongs to signal group j
		/// + 1. The hundreds digit is the barrier, the tens digit the ring and the units digit the
		/// position, and CheckBRP allows only 1 or 2 for each.
		/// </summary>
		private List<int> BRP = new List<int>();
		/// <summary>
		/// Number of stages AddStages built for barrier 1 and barrier 2. Base stage ids run from 1
		/// through barrier 1 and then on through barrier 2.
		/// </summary>
		private int[] countStagesInBarriers = new int[2];
		// Added to a plan's id for its program without pedestrian stages: 10, or the first power of ten not below the number of plans.
		private int regularProgramIdOffset_ = 10;

		/// <summary>
		/// A header line is recognised only when the text stands at the very start of the line.
		/// </summary>
		bool IsPhaseTimesHeaderLine(string line)
		{
			return line.IndexOf("RECORDNAME,INTID") == 0;
		}

		bool IsTimingPlansHeaderLine(string line)
		{
			return line.IndexOf("PLANID,INTID") == 0;
		}

		/// <summary>
		/// Accepts one or two files. Each file is read until its first header line of either kind,
		/// and the data row right after that header gives the intersection id in its second column.
		/// A phase-times file is required. With two files, the other one must be a timing-plans
		/// file and both ids must match.
		/// </summary>
		public bool CheckFiles(string[] fileNames)
		{
			if (fileNames.Length > 2)
				return false;

			string phaseTimesIntersectionId = "";
			string timingPlansIntersectionId = "";

			for (int i = 0; i < fileNames.Length; i++)
			{
				using (StreamReader streamReader = new StreamReader(fileNames[i]))
				{
					while (!streamReader.EndOfStream)
					{
						string line = streamReader.ReadLine();

						if (IsPhaseTimesHeaderLine(line))
						{
							phaseTimesFile_ = fileNames[i];
							line = streamReader.ReadLine();
							string[] values = line.Split(',');
							if (values.Length > 1) phaseTimesIntersectionId = values[1];
							// Stops reading this file, so a file is classified by the first header
							// it contains.
							break;
						}

						if (IsTimingPlansHeaderLine(line))
						{
							timingPlansFile_ = fileNames[i];
							line = streamReader.ReadLine();
							string[] values = line.Split(',');
							if (values.Length > 1) timingPlansIntersectionId = values[1];
							break;
						}
					}
				}
			}

			if (phaseTimesFile_ == "")
				return false;
			if ((fileNames.Length == 2) && (timingPlansFile_ == ""))
				return false;
			if ((fileNames.Length == 2) && (phaseTimesIntersectionId != timingPlansIntersectionId))
				return false;

			// The phase-times id becomes the id that CheckValues demands in every data row of both
			// files.
			intersectionId_ = phaseTimesIntersectionId;
			return true;
		}

		/// <summary>
		/// Creates one detector named after its own id for the group and attaches a demand that
		/// uses it. A pedestrian group (id above 100) gets a pedestrian demand listing the
		/// detector. Any other group gets a demand with one detection point, created with the
		/// argument 1000, that counts with the detector.
		/// </summary>
		void AddDummyDetectorAndDemand(SignalGroup signalGroup)
		{
			// Add dummy detector
			Detector dummyDetector = signalControl_.AddDetector(signalGroup.Id);
			dummyDetector.Name = "Det " + dummyDetector.Id;
			dummyDetector.Notes = "Dummy detector for signal group " + signalGroup;

			// Add dummy demand
			EpicsBaseDemand dummyDemand;

			if (IsPedSignalGroup(signalGroup))
			{
				dummyDemand = new EpicsPedDemand(signalControl_.GetUnusedDemandNumber());
				((EpicsPedDemand)dummyDemand).PedestrianDetectors.Add(dummyDetector.Id);
			}
			else
			{
				dummyDemand = new EpicsITDemand(signalControl_.GetUnusedDemandNumber());
				((EpicsITDetectionPoint)((EpicsITDemand)dummyDemand).AddEpicsDetectionPoint(1000)).CountingDetectors.Add(dummyDetector.Id);
			}
			
			signalGroup.AddEpicsDemand(dummyDemand);
		}

		/// <summary>
		/// Validates one data row and stops at the first failed check, showing a message box and
		/// returning false. The header must have at least the minimum number of columns, the row
		/// must have exactly as many columns as the header, column 1 must equal the intersection
		/// id, and every column from index 2 on must parse as Int32. For example, with a 10-column
		/// header a 9-column row named "Yellow" reports "Yellow has 9 values. Expected: 10.".
		/// </summary>
		bool CheckValues(string[] values, int countValuesExpected, int minCountValuesExpected, string fileName)
		{
			string errorMessage = "Import stopped due to severe error while reading\n" + fileName + ":\n";

			if (countValuesExpected < minCountValuesExpected)
			{
				MessageBox.Show(errorMessage + "Header line has " + countValuesExpected + " values. Expected: >= " + minCountValuesExpected + ".",
					userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			string firstValue = values[0];

			if (values.Length != countValuesExpected)
			{
				MessageBox.Show(errorMessage + firstValue + " has " + values.Length + " values. Expected: " + countValuesExpected + ".",
					userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			if (values[1] != intersectionId_)
			{
				MessageBox.Show(errorMessage + firstValue + " has intersection ID " + values[1] + ". Expected: " + intersectionId_ + ".",
					userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			for (int i = 2; i < countValuesExpected; i++)
			{
				int dummy;
				if (!Int32.TryParse(values[i], out dummy))
				{
					MessageBox.Show(errorMessage + firstValue + " has non-integer value " + values[i] + ".",
						userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
				}
			}

			return true;
		}

		bool CheckValuesPhaseTimes(string[] values, int countValuesExpected)
		{
			const int MIN_COUNT_VALUES_EXPECTED = 4;
			return CheckValues(values, countValuesExpected, MIN_COUNT_VALUES_EXPECTED, phaseTimesFile_);
		}

		bool CheckValuesTimingPlans(string[] values, int countValuesExpected)
		{
			const int MIN_COUNT_VALUES_EXPECTED = 4;
			// A timing-plans row holds a name, the intersection id, one split per BRP entry, the
			// cycle length and the offset, so BRP must already be filled by the phase import.
			return CheckValues(values, countValuesExpected, MIN_COUNT_VALUES_EXPECTED + BRP.Count, timingPlansFile_);
		}

		/// <summary>
		/// Example: 212 is barrier 2, ring 1, position 2 and passes; 131 fails on ring 3; 1211
		/// fails because its barrier is 12.
		/// </summary>
		bool CheckBRP(int brp)
		{
			List<int> positionValues = new List<int>() { 1, 2 };
			if (!positionValues.Contains(GetBarrier(brp)) || !positionValues.Contains(GetRing(brp)) || !positionValues.Contains(GetPosition(brp)))
			{
				MessageBox.Show("Invalid BRP value " + brp + " found.",
					userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Reads the phase-times rows in file order; lines before the header are skipped. The
		/// header row creates one vehicle group per column from index 2, named after the column
		/// text. Each later row is recognised by its leading word and sets one value per column.
		/// Walk rows above zero create pedestrian groups, so a DontWalk row relies on an earlier
		/// Walk row having created the group. Returns false at the first invalid row or BRP code,
		/// and the groups added up to then stay in the signal control.
		/// </summary>
		bool ImportPhaseTimesFile()
		{
			using (StreamReader streamReader = new StreamReader(phaseTimesFile_))
			{
				int countValuesExpected = 0;

				while (!streamReader.EndOfStream)
				{
					string line = streamReader.ReadLine();
					string[] values = line.Split(',');
					if (IsPhaseTimesHeaderLine(line))
					{
						// The header width becomes the exact width required of every later row.
						countValuesExpected = values.Length;
					}
					else
					{
						if (countValuesExpected == 0)
							continue;
						if (!CheckValuesPhaseTimes(values, countValuesExpected))
							return false;
					}

					for (int i = 2; i < values.Length; i++)
					{
						// Column 2 maps to signal group 1, column 3 to signal group 2, and so on.
						// This matches the BRP index plus one used elsewhere.
						int sgId = i - 1;

						if (IsPhaseTimesHeaderLine(line))
						{
							// Add signal group
							SignalGroup signalGroup = signalControl_.AddSignalGroup(sgId);
							signalGroup.DefaultSignalSequence = 7; //GGGmAARrr
							signalGroup.Name = values[i];

							AddDummyDetectorAndDemand(signalGroup);
						}
						else if (line.IndexOf("BRP") == 0)
						{
							int brp;
							// The parse cannot fail here, because CheckValues has already verified
							// every column from index 2.
							Int32.TryParse(values[i], out brp);
							if (!CheckBRP(brp))
								return false;
							BRP.Add(brp);
						}
						else if (line.IndexOf("MinGreen") == 0)
						{
							int minGreen;
							Int32.TryParse(values[i], out minGreen);
							// Seconds are converted to milliseconds, e.g. 5 becomes 5000. The
							// group was created from the header row.
							signalControl_.GetSignalGroup(sgId).SetDefaultSignalStateLength((int)SignalState.GREEN, minGreen*1000);
						}
						else if (line.IndexOf("Yellow") == 0)
						{
							int yellow;
							Int32.TryParse(values[i], out yellow);
							signalControl_.GetSignalGroup(sgId).SetDefaultSignalStateLength((int)SignalState.AMBER, yellow * 1000);
						}
						else if (line.IndexOf("AllRed") == 0)
						{
							int allRed;
							Int32.TryParse(values[i], out allRed);
							signalControl_.GetSignalGroup(sgId).SetDefaultSignalStateLength((int)SignalState.RED, allRed * 1000);
						}
						else if (line.IndexOf("Walk") == 0)
						{
							int walk;
							Int32.TryParse(values[i], out walk);
							if (walk > 0)
							{
								// Pedestrian group id is vehicle id + 100, e.g. 3 becomes 103.
								// IsPedSignalGroup depends on vehicle ids staying at or below 100.
								SignalGroup signalGroup = signalControl_.AddSignalGroup(sgId + 100);
								signalGroup.DefaultSignalSequence = 7;
								signalGroup.Name = signalControl_.GetSignalGroup(sgId).Name + " Ped";
								signalGroup.SetDefaultSignalStateLength((int)SignalState.GREEN, walk * 1000);
								signalGroup.SetDefaultSignalStateLength((int)SignalState.RED, 1 * 1000);

								AddDummyDetectorAndDemand(signalGroup);
							}
						}
						else if (line.IndexOf("DontWalk") == 0)
						{
							int dontWalk;
							Int32.TryParse(values[i], out dontWalk);
							if (dontWalk > 0)
							{
								// Uses the pedestrian group that the Walk row created for the same
								// column.
								signalControl_.GetSignalGroup(sgId + 100).SetDefaultSignalStateLength((int)SignalState.AMBER, dontWalk * 1000);
							}
						}
					}
				}
			}

			return true;
		}

		/// <summary>
		/// Example: 212 gives barrier 2; GetRing gives 1 and GetPosition gives 2.
		/// </summary>
		int GetBarrier(int brp)
		{
			return brp / 100;
		}

		int GetRing(int brp)
		{
			return brp % 100 / 10;
		}

		int GetPosition(int brp)
		{
			return brp % 10;
		}

		/// <summary>
		/// Pairs the phases of both rings in each barrier into stages. Phases are bucketed by
		/// barrier and ring in ascending BRP order. The ring with more phases (ring 1 on a tie)
		/// leads, and each leading phase gets one stage per phase of the other ring, or one stage
		/// alone if the other ring is empty. For example, ring 1 phases A, B and ring 2 phases C, D
		/// give {A,C}, {A,D}, {B,C}, {B,D}. The stages are then created with ids from 1, pedestrian
		/// groups switched off, plus pedestrian clone stages.
		/// </summary>
		void AddStages()
		{
			List<int>[,] brpIndicesSortedByBRP = new List<int>[2, 2];// barrier / ring
			List<List<int>> sgIndicesPerStage = new List<List<int>>();

			for (int i = 0; i < 2; i++)
			{
				for (int j = 0; j < 2; j++)
				{
					brpIndicesSortedByBRP[i, j] = new List<int>();
				}
			}

			// Ascending code order makes each bucket list its phases by position.
			foreach (int brpIndex in GetSgIndicesSortedByBRP())
			{
				int brp = BRP[brpIndex];
				brpIndicesSortedByBRP[GetBarrier(brp) - 1, GetRing(brp) - 1].Add(brpIndex);
			}

			for (int barrier = 0; barrier < 2; barrier++)
			{
				int ringWithMostSignals = GetRingWithMostSignals(barrier + 1);
				// Dividing the ring by 2 gives the leading ring's array index (ring 1 → 0, ring 2
				// → 1), and taking it modulo 2 gives the other ring's index (ring 1 → 1, ring 2 →
				// 0).
				for (int i = 0; i < brpIndicesSortedByBRP[barrier, ringWithMostSignals / 2].Count; i++)
				{
					sgIndicesPerStage.Add(new List<int>());
					countStagesInBarriers[barrier]++;
					sgIndicesPerStage[sgIndicesPerStage.Count-1].Add(brpIndicesSortedByBRP[barrier, ringWithMostSignals / 2][i]);
					for (int j = 0; j < brpIndicesSortedByBRP[barrier, ringWithMostSignals % 2].Count; j++)
					{
						if (j > 0)
						{
							sgIndicesPerStage.Add(new List<int>());
							countStagesInBarriers[barrier]++;
							sgIndicesPerStage[sgIndicesPerStage.Count - 1].Add(brpIndicesSortedByBRP[barrier, ringWithMostSignals / 2][i]);
						}
						sgIndicesPerStage[sgIndicesPerStage.Count - 1].Add(brpIndicesSortedByBRP[barrier, ringWithMostSignals % 2][j]);
					}
				}
			}

			for (int i = 0; i < sgIndicesPerStage.Count; i++)
			{
				int stageId = i + 1;

				Stage stage = signalControl_.AddStage(stageId);
				List<int> sgIdsWithPed = new List<int>();
				stage.Name = "Stage " + stageId;
				for (int j = 0; j < BRP.Count; j++)
				{
					int sgId = j + 1;
					int pedSgId = sgId + 100;
					// j is a BRP index, so its group id is j + 1.
					if (sgIndicesPerStage[i].Contains(j))
					{
						stage.AddSignalGroupActivation(sgId, StageActivation.On);
						if (signalControl_.GetSignalGroup(pedSgId) != null)
						{
							stage.AddSignalGroupActivation(pedSgId, StageActivation.Off);
							sgIdsWithPed.Add(pedSgId);
						}
					}
					else
					{
						stage.AddSignalGroupActivation(sgId, StageActivation.Off);
						if (signalControl_.GetSignalGroup(pedSgId) != null)
						{
							stage.AddSignalGroupActivation(pedSgId, StageActivation.Off);
						}
					}
				}

				// Adds one clone per pedestrian group of the stage's vehicle groups, each with
				// that pedestrian group on. With one pedestrian group the clone gets id
				// stageId*10. With two, e.g. stage 3 with 101 and 103, the clones are 31 (101 on)
				// and 32 (103 on), and the j == 1 branch adds 30 with both on.
				for (int j = 0; j < sgIdsWithPed.Count; j++)
				{
					Stage clone = (Stage)stage.Clone();
					clone.Id = stageId * 10 + j + sgIdsWithPed.Count - 1;
					clone.AddSignalGroupActivation(sgIdsWithPed[j], StageActivation.On);
					clone.Name = "Stage " + clone.Id;
					signalControl_.AddStage(clone);

					if (j == 1)
					{
						clone = (Stage)clone.Clone();
						clone.Id = stageId * 10;
						clone.AddSignalGroupActivation(sgIdsWithPed[j - 1], StageActivation.On);
						clone.Name = "Stage " + clone.Id;
						signalControl_.AddStage(clone);
					}
				}
			}
		}

		/// <summary>
		/// Builds intergreen matrix 1 and makes it the default. It first holds an entry for every
		/// ordered pair of distinct groups, equal to the from group's default red plus amber; for
		/// example, amber 4000 and red 2000 give 6000. Any pair that is on together in some stage
		/// is then removed, so only conflicting pairs keep an intergreen. This has to run after
		/// AddStages, so that pairs in pedestrian clones are removed too.
		/// </summary>
		void AddIntergreenMatrix()
		{
			// Add full matrix (with default values without conflicts)
			IntergreenMatrix intergreenMatrix = signalControl_.AddIntergreenMatrix(1);
			intergreenMatrix.Name = "Intergreen matrix " + intergreenMatrix.Id;
			signalControl_.DefaultIntergreenMatrix = intergreenMatrix.Id;
			foreach (SignalGroup signalGroupFrom in signalControl_.SignalGroups)
			{
				int value = signalGroupFrom.GetDefaultSignalStateLength((int)SignalState.RED, 1*1000) + signalGroupFrom.GetDefaultSignalStateLength((int)SignalState.AMBER, 3 * 1000);
				foreach (SignalGroup signalGroupTo in signalControl_.SignalGroups)
				{
					if (signalGroupFrom.Id != signalGroupTo.Id)
						intergreenMatrix.AddItem(new IntergreenItem(signalGroupFrom.Id, signalGroupTo.Id, value));
				}
			}

			// Remove non-existent items from intergreen matrix
			foreach (Stage stage in signalControl_.Stages)
			{
				foreach (SignalGroup signalGroupFrom in signalControl_.SignalGroups)
				{
					foreach (SignalGroup signalGroupTo in signalControl_.SignalGroups)
					{
						if (signalGroupFrom.Id != signalGroupTo.Id &&
							stage.GetSignalGroupActivation(signalGroupFrom.Id) == StageActivation.On &&
							stage.GetSignalGroupActivation(signalGroupTo.Id) == StageActivation.On)
						{
							// Both from and to are active: remove!
							intergreenMatrix.RemoveItem(intergreenMatrix.GetItem(signalGroupFrom.Id, signalGroupTo.Id));
						}
					}
				}
			}
		}

		/// <summary>
		/// Pedestrian groups are created as vehicle id + 100 in ImportPhaseTimesFile.
		/// </summary>
		bool IsPedSignalGroup(SignalGroup signalGroup)
		{
			return signalGroup.Id > 100;
		}

		/// <summary>
		/// Creates an interstage program with a 10 s base cycle and the default intergreen matrix,
		/// then lets it generate its signal group programs. Pedestrian groups that are on in the
		/// from stage and off in the to stage get a first state of length 0. When several of them
		/// end together, they are staggered by walk time, and the whole program is lengthened if
		/// their clearance runs past the cycle.
		/// </summary>
		void AddInterstage(int id, int fromStageId, int toStageId)
		{
			Stage fromStage = signalControl_.GetStage(fromStageId);
			Stage toStage = signalControl_.GetStage(toStageId);

			InterstageProgram interstageProgram = new InterstageProgram(id, fromStageId, toStageId);
			interstageProgram.CycleTime = 10000;
			interstageProgram.Name = fromStage.ToString() + "->" + toStage.ToString();
			interstageProgram.Intergreens = signalControl_.DefaultIntergreenMatrix;
			signalControl_.AddInterstageProgram(interstageProgram);
			interstageProgram.CreateSignalGroupPrograms(signalControl_, configuration_, userConfiguration_);

			// Extend minmal regular green of switching (non-active) ped groups to max of those signal groups
			List<BaseSignalGroupProgram> pedSignalGroupPrograms = new List<BaseSignalGroupProgram>();
			foreach (BaseSignalGroupProgram signalGroupProgram in interstageProgram.SignalGroupPrograms)
			{
				SignalGroup signalGroup = signalControl_.GetSignalGroup(signalGroupProgram.Id);
				if (IsPedSignalGroup(signalGroup) && fromStage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On && toStage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.Off)
				{
					pedSignalGroupPrograms.Add(signalGroupProgram);

					// Set length of the first signal state to 0
					signalGroupProgram.Commands[1].Time -= signalGroupProgram.SignalStates.FirstItem.State.Time;
					signalGroupProgram.SignalStates.FirstItem.State.Time = 0;
				}
			}

			// Example: walk times 7 s and 10 s with don't-walk 12 s and 15 s give minGreen 7000
			// and extras 0 and 3000. The overruns are 0+12000-10000 = 2000 and 3000+15000-10000 =
			// 8000, so every other group program starts 8000 later and the cycle becomes 18000.
			if (pedSignalGroupPrograms.Count > 1)
			{
				List<int> greenTimes = new List<int>();
				List<int> changeTimes = new List<int>();
				int minGreen = 0;
				foreach (BaseSignalGroupProgram signalGroupProgram in pedSignalGroupPrograms)
				{
					SignalGroup signalGroup = signalControl_.GetSignalGroup(signalGroupProgram.Id);
					int greenTime = signalGroup.GetDefaultSignalStateLength((int)SignalState.GREEN, 1*1000);
					greenTimes.Add(greenTime);
					int changeTime = signalGroup.GetDefaultSignalStateLength((int)SignalState.AMBER, 1*1000);
					changeTimes.Add(changeTime);
					if (minGreen == 0 || greenTime < minGreen)
						minGreen = greenTime;
				}
				// Starts at 0, so the cycle is never shortened.
				int maxExtension = 0;
				for (int i = 0; i < pedSignalGroupPrograms.Count; i++)
				{
					BaseSignalGroupProgram signalGroupProgram = pedSignalGroupPrograms[i];
					int extraTime = greenTimes[i] - minGreen;
					signalGroupProgram.SignalStates.FirstItem.State.Time += extraTime;
					signalGroupProgram.Commands[1].Time += extraTime;
					if (extraTime + changeTimes[i] - interstageProgram.CycleTime > maxExtension)
						maxExtension = extraTime + changeTimes[i] - interstageProgram.CycleTime;
				}
				foreach (BaseSignalGroupProgram signalGroupProgram in interstageProgram.SignalGroupPrograms)
				{
					if (!pedSignalGroupPrograms.Contains(signalGroupProgram))
						signalGroupProgram.SignalStates.FirstItem.State.Time += maxExtension;
				}
				interstageProgram.CycleTime += maxExtension;
				interstageProgram.VirtualCycleTime += maxExtension;
			}
		}

		/// <summary>
		/// Needs 1, 2 or 4 stages in each barrier; otherwise it shows a message and creates no
		/// interstages. With 4 and 4 stages, barrier 1 gets 1→2, 1→3, 1→4, 2→4, 3→4 and the barrier
		/// step 4→5. Barrier 2 gets 5→6, 5→7, 5→8, 6→8, 7→8 and 8→1. Clone stages then get an
		/// interstage back to their base stage and, where allowed, one from the base stages that
		/// lead to their base.
		/// </summary>
		void AddInterstages()
		{
			// Verify number of stages
			if (countStagesInBarriers[0] != 1 && countStagesInBarriers[0] != 2 && countStagesInBarriers[0] != 4)
			{
				MessageBox.Show("Number stages before barrier not correct. No interstages created.",
					userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			if (countStagesInBarriers[1] != 1 && countStagesInBarriers[1] != 2 && countStagesInBarriers[1] != 4)
			{
				MessageBox.Show("Number stages after barrier not correct. No interstages created.",
					userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}

			int interstageId = 1;

			// Add interstages for barrier stages
			// Last stage after barrier has StageId = countStagesInBarriers[0] + countStagesInBarriers[1]
			int currentStageId = 0;
			for (int i = 0; i < 2; i++)
			{
				currentStageId++;//first stage after barrier
				if (countStagesInBarriers[i] > 1)
				{
					// Add interstages for stages before barrier
					currentStageId++;//second stage in this barrier
					AddInterstage(interstageId++, currentStageId - 1, currentStageId);

					if (countStagesInBarriers[i] > 2)
					{
						currentStageId += 2;//fourth stage in this barrier
						AddInterstage(interstageId++, currentStageId - 3, currentStageId - 1);//third to second and ...
						AddInterstage(interstageId++, currentStageId - 3, currentStageId);//third to fourth
						AddInterstage(interstageId++, currentStageId - 2, currentStageId);//second to fourth and ...
						AddInterstage(interstageId++, currentStageId - 1, currentStageId);//second to fourth
					}
				}

				//Add interstages barrier: second and fourth to third OR second to third
				AddInterstage(interstageId++, currentStageId, currentStageId * (1 - i) + 1);
			}

			// Add interstages for stages with pedestrian switching stages
			foreach (Stage stage in signalControl_.Stages)
			{
				// With at most 4 + 4 base stages, any id above 8 is a pedestrian clone, and id /
				// 10 gives its base stage.
				if (stage.Id > 8)
				{
					AddInterstage(interstageId++, stage.Id, stage.Id / 10);
				}
			}

			// Add interstages between stages 1-8 and pedestrian switching stages
			//First find list of relevant combinations
			List<int> relevantCombinations = new List<int>();
			foreach (InterstageProgram interstageProgram in signalControl_.InterstagePrograms)
			{
				if (interstageProgram.FromStage <= 8)
				{
					Stage stageFrom = signalControl_.GetStage(interstageProgram.FromStage);
					foreach (Stage stageTo in signalControl_.Stages)
					{
						// Base stages have id / 10 equal to 0, and no interstage leads to stage 0,
						// so only clones of the target stage match.
						if (stageTo.Id / 10 == interstageProgram.ToStage)
						{
							bool allPedGroups = true;
							foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
							{
								// A clone is reachable only if none of its active pedestrian
								// groups has its vehicle group (id % 100) already on in the from
								// stage.
								if (IsPedSignalGroup(signalGroup) && stageTo.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On)
								{
									int id = signalGroup.Id % 100;
									if (stageFrom.GetSignalGroupActivation(id) == StageActivation.On)
									{
										allPedGroups = false;
										break;
									}
								}
							}
							if (allPedGroups)
							{
								// Encodes the pair as from*1000 + to, e.g. 2 and 31 give 2031,
								// which is decoded below as 2 and 31. The pairs are collected
								// first and added afterwards, so InterstagePrograms is not changed
								// while it is being enumerated.
								relevantCombinations.Add(interstageProgram.FromStage * 1000 + stageTo.Id);
							}
						}
					}
				}
			}
			// Add the relevant interstages
			foreach (int combination in relevantCombinations)
			{
				AddInterstage(interstageId++, combination / 1000, combination % 1000);
			}
		}

		/// <summary>
		/// Removes each clone stage (id above 8) that no interstage leads to. The flag named remove
		/// is true exactly when such an interstage exists, and the stage is then kept. This has to
		/// run after AddInterstages.
		/// </summary>
		void RemoveStages()
		{
			List<int> idsOfStagesToRemove = new List<int>();

			foreach (Stage stage in signalControl_.Stages)
			{
				if (stage.Id > 8)
				{
					// Check if it is a new stage to switch between stages for ped signal groups
					bool remove = false;
					foreach (InterstageProgram interstageProgram in signalControl_.InterstagePrograms)
					{
						if (interstageProgram.ToStage == stage.Id)
						{
							// No, it's not a new one. There is an interstage to it.
							remove = true;
							break;
						}
					}
					// If not: remove
					if (!remove)
						idsOfStagesToRemove.Add(stage.Id);
				}
			}

			foreach (int idOfStageToRemove in idsOfStagesToRemove)
			{
				signalControl_.RemoveStage(idOfStageToRemove);
			}
		}

		/// <summary>
		/// Removes interstages whose from stage is gone, i.e. the clone-to-base interstages of
		/// clones that RemoveStages dropped.
		/// </summary>
		void RemoveInterstages()
		{
			List<int> interstageProgramIdsToRemove = new List<int>();

			foreach (InterstageProgram interstageProgram in signalControl_.InterstagePrograms)
			{
				// Check if from stage exists
				if (signalControl_.GetStage(interstageProgram.FromStage) == null)
				{
					// !! It does not!
					interstageProgramIdsToRemove.Add(interstageProgram.Id);
				}
			}

			foreach (int interstageProgramIdToRemove in interstageProgramIdsToRemove)
			{
				signalControl_.RemoveInterstageProgram(interstageProgramIdToRemove);
			}
		}

		/// <summary>
		/// Builds one stage program from stages in cycle order and one split per stage in ms. Every
		/// consecutive pair, including last back to first, must have an interstage program. Each
		/// interstage is placed so that it ends at the running total of splits. For example, splits
		/// 20000 and 30000 with 10000 ms interstages give offsets 10000 and 40000.
		/// </summary>
		StageProgram AddSignalProgram(int id, string name, List<int> stages, List<int> splits, int cycleLength, int offset)
		{
			// Create stage program
			StageProgram stageProgram = signalControl_.AddStageProgram(id);

			// Set cycle time & offset & name
			stageProgram.CycleTime = cycleLength;
			stageProgram.Offset = offset;
			stageProgram.Name = name;
			// Id 1 is the matrix that AddIntergreenMatrix creates.
			stageProgram.Intergreens = 1;

			// Get list of interstage programs
			List<InterstageProgram> interstages = new List<InterstageProgram>();
			for (int i = 0; i < stages.Count; i++)
			{
				int iNext = i < stages.Count - 1 ? stages[i + 1] : stages[0];
				InterstageProgram interstage = signalControl_.GetInterstageProgram(stages[i], iNext);
				interstages.Add(interstage);
			}

			// Get list of offset times
			List<SignalStatePair> offsetTimes = new List<SignalStatePair>();
			int split = 0;
			for (int i = 0; i < interstages.Count; i++)
			{
				split += splits[i];
				offsetTimes.Add(new SignalStatePair(interstages[i].Id, split - interstages[i].CycleTime));
				stageProgram.ActivateInterstage(interstages[i].Id);
			}

			// Add stages and interstages
			stageProgram.AddInterstages(offsetTimes);

			// Initialize optimizer data
			stageProgram.InitializeOptimal(signalControl_, configuration_, userConfiguration_);

			// Verify defaults
			foreach (EpicsStageParameter stageParameter in stageProgram.EpicsStageParameters)
				if (stageParameter.PreferredStart == stageParameter.PreferredEnd)
					stageParameter.CostPreferred = stageParameter.CostNonPreferred;
			// Only vehicle groups (id below 100) are marked cyclical.
			foreach (EpicsSignalGroupParameter signalGroupParameter in stageProgram.EpicsSignalGroupParameters)
				signalGroupParameter.Cyclical = signalGroupParameter.Id < 100;
			stageProgram.CalculateCompleteEpicsCycles(signalControl_);

			return stageProgram;
		}

		/// <summary>
		/// Appends the stages and splits for one barrier (1 or 2) to the cycle. A barrier with 4
		/// stages is shortened to three when its first stage has exactly two groups with different
		/// splits. In that case the splits are the smaller of the pair, their difference and the
		/// smaller split of the last stage's pair. The middle stage is b+2 if it has the last
		/// stage's longer-split group on, else b+3. Otherwise the first and last stages get one
		/// split per phase of the leading ring, in BRP order.
		/// </summary>
		void FillStagesAndSplits(int barrier, List<int> stages, List<int> splits, List<int> originalSplits)
		{
			int countStagesBeforeBarrier = barrier == 1 ? 0 : countStagesInBarriers[0];
			stages.Add(countStagesBeforeBarrier + 1);//first stage after barrier
			bool intermediateStageNeeded = true;
			if (countStagesInBarriers[barrier - 1] > 1)
			{
				if (countStagesInBarriers[barrier - 1] == 4)
				{
					Stage stage = signalControl_.GetStage(countStagesBeforeBarrier + 1);
					List<int> activeSignalGroups = new List<int>();
					foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
					{
						if (stage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On)
						{
							// Group id minus one turns the id into its index in originalSplits and
							// BRP.
							activeSignalGroups.Add(signalGroup.Id-1);
						}
					}

					// Example: groups with splits 20000 and 25000 give splits 20000 and 5000 for
					// the first two stages. Equal splits fall back to the plain list.
					intermediateStageNeeded = activeSignalGroups.Count != 2 || originalSplits[activeSignalGroups[0]] == originalSplits[activeSignalGroups[1]];

					if (!intermediateStageNeeded)
					{
						// First active group: Min and diff of active groups
						splits.Add(Math.Min(originalSplits[activeSignalGroups[0]], originalSplits[activeSignalGroups[1]]));
						splits.Add(Math.Abs(originalSplits[activeSignalGroups[0]] - originalSplits[activeSignalGroups[1]]));

						// Second active group: Min of active groups and first stage of next barrier with that group active
						stage = signalControl_.GetStage(countStagesBeforeBarrier + 4);
						activeSignalGroups.Clear();
						foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
						{
							if (stage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On)
							{
								activeSignalGroups.Add(signalGroup.Id - 1);
							}
						}

						// Third: Min of the two active groups
						splits.Add(Math.Min(originalSplits[activeSignalGroups[0]], originalSplits[activeSignalGroups[1]]));

						// Fourth: First stage of next barrier with old max active group active
						int longestActiveGroup = originalSplits[activeSignalGroups[0]] > originalSplits[activeSignalGroups[1]] ? activeSignalGroups[0] : activeSignalGroups[1];
						int activePedStage = signalControl_.GetStage(countStagesBeforeBarrier + 2).GetSignalGroupActivation(longestActiveGroup + 1) == StageActivation.On
							? countStagesBeforeBarrier + 2
							: countStagesBeforeBarrier + 3;
						stages.Add(activePedStage);
					}
				}

				// Last stage of this barrier
				stages.Add(countStagesBeforeBarrier + countStagesInBarriers[barrier - 1]);
			}

			if (intermediateStageNeeded)
			{
				// Get list of stages for the sgIndices and the corresponding splits
				List<int> brpIndicesSortedByBRP = GetSgIndicesSortedByBRP();
				int ringWithMostSignals = GetRingWithMostSignals(barrier);
				foreach (int brpIndex in brpIndicesSortedByBRP)
				{
					int brp = BRP[brpIndex];

					if (GetBarrier(brp) == barrier && GetRing(brp) == ringWithMostSignals)
					{
						splits.Add(originalSplits[brpIndex]);
					}
				}
			}
		}

		/// <summary>
		/// Skips plans with a cycle length of 0 or less. First creates a program without pedestrian
		/// stages under id regularProgramIdOffset_ + id. It then creates the program with
		/// pedestrian clones under id: a clone reached from the preceding stage replaces the base
		/// stage at the start of that stage's split. The clones' lengths are fixed, and the base
		/// stages copy their preferred windows from the program without pedestrian stages.
		/// </summary>
		void AddSignalProgram(int id, string name, List<int> originalSplits, int cycleLength, int offset)
		{
			if (cycleLength <= 0)
				return;

			List<int> splits = new List<int>();
			List<int> stages = new List<int>();

			// Add stages and splits
			for (int barrier = 1; barrier < 3; barrier++)
			{
				FillStagesAndSplits(barrier, stages, splits, originalSplits);
			}

			// Regular signal program without pedestrian stages
			StageProgram regularStagePrg = AddSignalProgram(regularProgramIdOffset_+id, name + " without pedestrians", stages, splits, cycleLength, offset);

			// Now variants with pedestrian stages and odd pedestrian stage duration(s) (max of those signal groups)
			List<int> stages2 = new List<int>();
			List<int> splits2 = new List<int>();
			for (int iStage = 0; iStage < stages.Count; iStage++)
			{
				// If stage at which pedestrian signal group is changing, insert different stages with that stage
				int stage = stages[iStage];
				// First check previous stage
				int stageWithMaxPeds = GetStageWithMostPedestrians(stage, iStage > 0 ? stages[iStage - 1] : stages[stages.Count-1]);

				int split = splits[iStage];
				stages2.Add(stageWithMaxPeds);
				if (stageWithMaxPeds != stage)
				{
					InterstageProgram interstageProgram = signalControl_.GetInterstageProgram(stageWithMaxPeds, stage);
					// Example: split 30000, pedestrian green 7000 and a 10000 ms clone-to-base
					// interstage give 17000 for the clone and 13000 for the base stage.
					int newSplit = GetDurationOfPedStage(stageWithMaxPeds) + interstageProgram.CycleTime;
					splits2.Add(newSplit);
					splits2.Add(split-newSplit);
					stages2.Add(stage);
				}
				else
				{
					splits2.Add(split);
				}
			}

			// Program with only available pedestrian stages and only one variant (original or one with pedestrian)
			StageProgram realisticStagePrg = AddSignalProgram(id, name, stages2, splits2, cycleLength, offset);
			// Add all used interstages
			foreach (InterstageProgram interstageProgram in signalControl_.InterstagePrograms)
			{
				realisticStagePrg.ActivateInterstage(interstageProgram.Id);
			}
			// Set preferences where relevant
			foreach (EpicsStageParameter stageParameter in realisticStagePrg.EpicsStageParameters)
			{
				// Ids of 10 and above are pedestrian clones, whose minimum and maximum are both
				// pinned to their shortest pedestrian green.
				if (stageParameter.Id >= 10)
				{
					// Set min and max length for all stages corresponding to the ped stages
					int pedStageLengt = GetDurationOfPedStage(stageParameter.Id);
					stageParameter.MinimumLength = pedStageLengt;
					stageParameter.MaximumLength = pedStageLengt;
				}
				else
				{
					// Set preferences for other stages 
					stageParameter.PreferredStart = regularStagePrg.GetEpicsStageParameter(stageParameter.Id).PreferredStart;
					stageParameter.PreferredEnd = regularStagePrg.GetEpicsStageParameter(stageParameter.Id).PreferredEnd;
				}
			}
			realisticStagePrg.CalculateCompleteEpicsCycles(signalControl_);

			// Set default balance parameters for regular green and regular extension
			foreach (BalanceSignalGroupParameter balanceSignalGroupParameter in realisticStagePrg.BalanceSignalGroupParameters)
			{
				balanceSignalGroupParameter.SetDefaultParameters((int)BalanceParameterType.RegularGreen);
				balanceSignalGroupParameter.SetDefaultParameters((int)BalanceParameterType.RegularExtended);
			}
		}

		// From pedestrian stage, get the stage with the most simultaneous other pedestrian phases
		int GetStageWithMostPedestrians(int stageId, int precedingStageId)
		{
			int stageWithMostPedestrians = stageId;
			int maxPedestrians = 0;
			// For each stage with the two additional stages to the original stage with the current preceding stage
			for (int i = 0; i < 3; i++)
			{
				int candidateStageId = stageId * 10 + i;
				if (signalControl_.GetInterstageProgram(precedingStageId, candidateStageId) != null)
				{
					// If the interstage exists from preceding stage to this candidate stage
					Stage candidateStage = signalControl_.GetStage(candidateStageId);
					if (candidateStage != null)
					{
						// Yes, this candidate stage belongs to the current stage and the current preceding stage
						int countPedGroups = 0;
						// Get pedestrian signal groups
						foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
						{
							if (IsPedSignalGroup(signalGroup) && candidateStage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On)
							{
								// Ped group switching on here!
								countPedGroups++;
							}
						}
						if (countPedGroups > maxPedestrians)
						{
							maxPedestrians = countPedGroups;
							stageWithMostPedestrians = candidateStage.Id;
						}
					}
				}
			}
			return stageWithMostPedestrians;
		}

		// From pedestrian stage, get the minimum green duration of the active pedestrian phases
		int GetDurationOfPedStage(int stageId)
		{
			int minGreenDuration = 0;
			Stage stage = signalControl_.GetStage(stageId);
			// Get pedestrian signal groups
			foreach (SignalGroup signalGroup in signalControl_.SignalGroups)
			{
				if (IsPedSignalGroup(signalGroup) && stage.GetSignalGroupActivation(signalGroup.Id) == StageActivation.On)
				{
					// Ped group switching on here!
					if (minGreenDuration == 0 || signalGroup.GetDefaultSignalStateLength((int)SignalState.GREEN, 1*1000) < minGreenDuration)
						minGreenDuration = signalGroup.GetDefaultSignalStateLength((int)SignalState.GREEN, 1*1000);
				}
			}
			return minGreenDuration;
		}

		int GetRingWithMostSignals(int barrier)
		{
			int countRing1 = 0;
			int countRing2 = 0;
			for (int i = 0; i < BRP.Count; i++)
			{
				int brp = BRP[i];
				if (GetBarrier(brp) == barrier && GetRing(brp) == 1)
					countRing1++;
				if (GetBarrier(brp) == barrier && GetRing(brp) == 2)
					countRing2++;
			}
			// A tie, including no phases at all, gives ring 1.
			return countRing2 > countRing1 ? 2 : 1;
		}

		/// <summary>
		/// Example: BRP [121, 111, 112] sorts to [111, 112, 121] and gives indices [1, 2, 0].
		/// IndexOf returns the first match, so a duplicate code yields the same index twice.
		/// </summary>
		List<int> GetSgIndicesSortedByBRP()
		{
			List<int> indices = new List<int>();
			List<int> sortedBRP = new List<int>(BRP);
			sortedBRP.Sort();
			foreach (int brp in sortedBRP)
			{
				indices.Add(BRP.IndexOf(brp));
			}
			return indices;
		}

		bool ImportTimingPlansFile()
		{
            // The offset multiplies by 10 until it is at least the line count minus the header.
            // For example, 15 lines give 14, so 10 becomes 100; 10 lines keep 10.
            int lineCount = File.ReadAllLines(timingPlansFile_).Length;
            while (regularProgramIdOffset_ < lineCount - 1)
                regularProgramIdOffset_ *= 10;
            using (var streamReader = new StreamReader(timingPlansFile_))
			{
				int countValuesExpected = 0;
				// Plan ids follow row order from 1, not the PLANID column.
				int signalProgramId = 1;

				while (!streamReader.EndOfStream)
				{
					string line = streamReader.ReadLine();
					string[] values = line.Split(',');
					if (IsTimingPlansHeaderLine(line))
					{
						countValuesExpected = values.Length;
					}
					else
					{
						if (countValuesExpected == 0)
							continue;
						if (!CheckValuesTimingPlans(values, countValuesExpected))
							return false;

						// Get splits for each signal group
						List<int> splits = new List<int>();
						string name = values[0];
						name = name.Trim(new Char[] { '"' });
						for (int i = 0; i < BRP.Count; i++)
						{
							int split;
							Int32.TryParse(values[i + 2], out split);
							// Splits and, below, cycle length and offset are in seconds and become
							// milliseconds.
							splits.Add(split * 1000);
						}
						int cycleLength;
						int offset;
						Int32.TryParse(values[BRP.Count + 2], out cycleLength);
						Int32.TryParse(values[BRP.Count + 3], out offset);

						// Signal plans voor barriered program
						AddSignalProgram(signalProgramId++, name, splits, cycleLength*1000, offset*1000);//from s to ms
					}
				}
			}

			return true;
		}
		#region Public interface

		/// <summary>
		/// Runs the import steps in dependency order: stages need the phase data, intergreens and
		/// interstages need the stages including clones, and pruning needs the interstages. If the
		/// phase import fails, everything after it is skipped.
		/// </summary>
		public void DoImport(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
			userConfiguration_ = userConfiguration;

			// Set signal control name
			signalControl_.Name = "Intersection_" + intersectionId_;
			signalControl_.Notes = "";

			// Import phase times
			if (!ImportPhaseTimesFile())
				return;
			// Add stages and intergreen matrix
			AddStages();
			AddIntergreenMatrix();
			// Add required pedestrian stages and interstages
			AddInterstages();
			// Remove non-used pedestrian stages and interstages
			RemoveStages();
			RemoveInterstages();

			// Import optional timing plans
			if (timingPlansFile_ != "")
			{
				ImportTimingPlansFile();
				return;
			}
		}
		/// <summary>
		/// Set by DoImport and read by every helper, so no helper can run before DoImport.
		/// </summary>
		private SignalControl signalControl_;
		private Configuration configuration_;
		private UserConfiguration userConfiguration_;
		#endregion Public interface
	}
}
