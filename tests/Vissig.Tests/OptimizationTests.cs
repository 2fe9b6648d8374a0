using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The optimization calls for a simulation host (SignalControlOptimizationComputation) and the
	/// linear programs (VistroRbcOptimization, StageProgramOptimization). The first three tests run the README's examples.
	/// </summary>
	public class OptimizationTests : IDisposable
	{
		private const double Epsilon = 1e-6;
		private readonly string previousDirectory_ = Environment.CurrentDirectory;
		private readonly string folder_ = Path.Combine(Path.GetTempPath(), "vissig-optimization-" + Guid.NewGuid().ToString("N"));

		public OptimizationTests()
		{
			// the optimization writes optimization.log into the working directory
			Directory.CreateDirectory(folder_);
			Environment.CurrentDirectory = folder_;
		}

		public void Dispose()
		{
			Environment.CurrentDirectory = previousDirectory_;
			Directory.Delete(folder_, true);
		}

		[Fact]
		public void HostExampleRunsThreeStepsAndKeepsTheBetterProgram()
		{
			// README: "Signal control optimization for a simulation host"
			SignalControl signalControl = new SignalControl(1);
			Configuration configuration = new Configuration();
			License license = new License(PackageType.Full);   // the host's licence; here set as the tests do
			UserConfiguration userConfiguration = new UserConfiguration(license, "Host");
			BuildStageProgram(signalControl, configuration, userConfiguration);

			// The host's simulation of an hour: Webster's uniform delay of each signal group's demand (veh/h)
			// at a saturation flow of 1800 veh/h with the green the program's stages give it.
			Dictionary<int, double> demand = new Dictionary<int, double> { { 1, 900 }, { 2, 300 } };
			void Simulate(StageProgram current)
			{
				signalControl.Optimization.SimulationResults.Clear();
				List<SignalStatePair> interstages = current.Interstages.OrderBy(pair => pair.Time).ToList();
				foreach (SignalGroup signalGroup in signalControl.SignalGroups)
				{
					double green = 0;
					for (int i = 0; i < interstages.Count; i++)
					{
						InterstageProgram interstage = signalControl.GetInterstageProgram(interstages[i].State);
						int next = i + 1 < interstages.Count ? interstages[i + 1].Time : interstages[0].Time + current.CycleTime;
						if (signalControl.GetStage(interstage.ToStage).GetSignalGroupActivation(signalGroup.Id) == StageActivation.On)
						{
							green += (next - interstages[i].Time - interstage.CycleTime) / 1000.0;
						}
					}
					double cycle = current.CycleTime / 1000.0, share = green / cycle, flowRatio = demand[signalGroup.Id] / 1800;
					double delay = cycle * (1 - share) * (1 - share) / (2 * (1 - flowRatio));   // s per vehicle
					signalControl.Optimization.AddSimulationResult(signalGroup.Id, delay * demand[signalGroup.Id]);
					signalControl.Optimization.GetSimulationResult(signalGroup.Id).VehicleCount = (int)demand[signalGroup.Id];
				}
			}

			signalControl.Optimization.SignalProgramId = 1;
			SignalControlOptimizationComputation optimization = new SignalControlOptimizationComputation(signalControl, configuration, null, license);
			List<double> fitness = new List<double>();
			if (optimization.IsOptimizationPossible())
			{
				for (int step = 1; step <= 3; step++)
				{
					StageProgram trial = (StageProgram)signalControl.GetSignalProgram(1);
					Simulate(trial);
					optimization.DoOptimizationStep();   // rates the trial, keeps the best as program 0, moves the trial's interstages
					Console.WriteLine("step {0}: mean delay {1:F3} s, best {2:F3} s", step, trial.Fitness, signalControl.GetSignalProgram(0).Fitness);
					fitness.Add(trial.Fitness);
					if (!signalControl.Optimization.ContinueOptimization)
					{
						break;
					}
				}
				optimization.StopOptimization(false);   // program 1 is now the best program found
			}
			StageProgram best = (StageProgram)signalControl.GetSignalProgram(1);
			Console.WriteLine("stage 2 -> 1 at {0} s", best.Interstages.Single(pair => pair.State == 2).Time / 1000);

			Assert.Equal(3, fitness.Count);
			Assert.True(fitness[0] > fitness[1] && fitness[1] > fitness[2]);
			Assert.Equal(fitness[2], best.Fitness);
			// green went to the busy signal group 1: the interstage into its stage starts 2 s earlier
			Assert.Equal(53000, best.Interstages.Single(pair => pair.State == 2).Time);
			Assert.Equal(25000, best.Interstages.Single(pair => pair.State == 1).Time);
			Assert.Null(signalControl.GetSignalProgram(0));
			Assert.True(File.Exists(Path.Combine(folder_, "optimization.log")));
		}

		[Fact]
		public void RingBarrierExampleGivesGreenSplitsWithinTheirConstraints()
		{
			// README: "Ring-barrier green splits (VistroRbcOptimization)"
			VistroRbcOptimizationData data = new VistroRbcOptimizationData();
			int[] volumes = { 0, 100, 500, 100, 300, 100, 550, 80, 280 };   // veh/h of phases 1..8
			for (int sg = 1; sg <= 8; sg++)
			{
				bool through = sg % 2 == 0;   // even phases: through traffic beside a pedestrian crossing
				data.AddSgData(sg, through ? 10 : 5, through ? 60 : 30, through ? 4 : 3, 1, through ? 7 : 0, through ? 12 : 0);
				data.SetSgAtPosInRing(sg, (sg - 1) % 4, sg <= 4 ? 1 : 2);   // ring 1: 1 2 | 3 4, ring 2: 5 6 | 7 8
			}
			data.SetBarrierAtPos(1, true);
			data.CalculateBarrierAreas();

			VistroRbcOptimization lp = new VistroRbcOptimization(data.SignalgroupData, data.OverlapData, data.NumBarriers);
			lp.SetTargetFunction();   // maximize the smallest ratio of capacity to volume
			foreach (VistroSgData sg in data.SignalgroupData)
			{
				lp.RestrictMinGreen(sg.SgId, sg.GetEffectiveMinGreen());
				lp.RestrictGreenDurationToMaxGreen(sg.SgId, sg.MaxGreen);
				lp.SetVolumeForSingleSg(sg.SgId, 1800 / 3600.0, volumes[sg.SgId] * 100 / 3600.0);   // veh/s of green, veh per cycle
			}
			for (int barrier = 0; barrier < data.NumBarriers; barrier++)
			{
				for (int ring = 1; ring <= data.NumRings; ring++)
				{
					List<int> sgIds = data.GetSgIdsInRingAndBarrier(ring, barrier);
					lp.SetSignalgroupsToBarrier(barrier, sgIds, sgIds.Sum(id => data.GetFixedTimesForSG(id)));
				}
			}
			lp.SetBarriersToCycletime(100);
			Assert.True(lp.Compute(false));
			foreach (VistroSgData sg in data.SignalgroupData)
			{
				data.SetSplitsForSG(sg.SgId, lp.GetGreenForSG(sg.SgId) + sg.GetFixedTimes());
				Console.WriteLine("phase {0}: green {1:F1} s, split {2} s", sg.SgId, lp.GetGreenForSG(sg.SgId), data.GetSplitsForSG(sg.SgId));
			}
			Console.WriteLine("capacity / volume >= {0:F2}", lp.GetTargetValue());

			Func<int, double> split = id => data.SignalgroupData.Single(sg => sg.SgId == id).Splits;
			foreach (VistroSgData sg in data.SignalgroupData)
			{
				Assert.InRange(lp.GetGreenForSG(sg.SgId), sg.GetEffectiveMinGreen() - Epsilon, sg.MaxGreen + Epsilon);
				// the target is the smallest capacity/volume ratio
				Assert.True(0.5 * lp.GetGreenForSG(sg.SgId) / (volumes[sg.SgId] * 100 / 3600.0) >= lp.GetTargetValue() - Epsilon);
			}
			Assert.Equal(14, data.GetEffectiveMinGreen(2), 6);   // walk + clearance - amber - all red
			Assert.Equal(split(1) + split(2), split(5) + split(6), 6);
			Assert.Equal(split(3) + split(4), split(7) + split(8), 6);
			Assert.Equal(100, split(1) + split(2) + split(3) + split(4), 6);
			Assert.True(lp.GetTargetValue() > 1);   // every phase has capacity to spare
		}

		[Fact]
		public void StageProgramExampleGivesStageLengthsWithinTheirConstraints()
		{
			// README: "Stage lengths (StageProgramOptimization)"
			SignalControl signalControl = new SignalControl(1);
			signalControl.AddSignalGroup(1);
			signalControl.AddSignalGroup(2);
			List<SignalStatePair> stages = new List<SignalStatePair> { new SignalStatePair(1, 0), new SignalStatePair(2, 0) };   // stage ids 1, 2
			StageProgramOptimization lp = new StageProgramOptimization(signalControl.SignalGroups, stages);
			lp.SetTargetFunction();   // maximize the common reserve lambda
			lp.RestrictMinStageDuration(new Dictionary<int, int> { { 1, 5000 }, { 2, 5000 } });
			lp.RestrictMinGreen(new Dictionary<int, int> { { 1, 8000 }, { 2, 8000 } });
			lp.RestrictSaturation(new List<int> { 1 }, 0.5);    // 0.5 * lambda <= stage 1, where signal group 1 is green
			lp.RestrictSaturation(new List<int> { 2 }, 0.25);   // 0.25 * lambda <= stage 2, where signal group 2 is green
			lp.RestrictStageDuration(50000);   // 60 s cycle less 10 s of interstages
			lp.GreenDurationInStages(1, new Dictionary<int, int> { { 1, 3000 } }, 0);   // green of 1: stage 1 and 3 s of the interstages
			lp.GreenDurationInStages(2, new Dictionary<int, int> { { 2, 3000 } }, 0);
			Assert.True(lp.Compute(false));
			Console.WriteLine("stage 1: {0:F2} s, stage 2: {1:F2} s, green 1: {2:F2} s, green 2: {3:F2} s, lambda {4:F2}",
				lp.GetGreenForStage(1) / 1000, lp.GetGreenForStage(2) / 1000, lp.GetGreenForSG(1), lp.GetGreenForSG(2), lp.GetTargetValue());

			// the reserve is largest when both stages are as long as their demand asks: 0.75 lambda = 50 s
			Assert.Equal(200.0 / 3, lp.GetTargetValue(), 6);
			Assert.Equal(100000.0 / 3, lp.GetGreenForStage(1), 3);
			Assert.Equal(50000, lp.GetGreenForStage(1) + lp.GetGreenForStage(2), 3);
			Assert.Equal(lp.GetGreenForStage(2) / 1000 + 3, lp.GetGreenForSG(2), 6);
		}

		[Fact]
		public void CapacityEquationsTieASignalGroupsGreenToItsStages()
		{
			SignalControl signalControl = new SignalControl(1);
			signalControl.AddSignalGroup(1);
			signalControl.AddSignalGroup(2);
			StageProgramOptimization lp = new StageProgramOptimization(signalControl.SignalGroups,
				new List<SignalStatePair> { new SignalStatePair(1, 0), new SignalStatePair(2, 0) });
			lp.SetTargetFunction();
			lp.RestrictMinStageDuration(new Dictionary<int, int> { { 1, 5000 }, { 2, 5000 } });
			lp.RestrictSaturation(new List<int> { 1 }, 0.5);
			lp.RestrictSaturation(new List<int> { 2 }, 0.25);
			lp.RestrictStageDuration(50000);
			lp.CapacityAndSaturation(2, new List<int> { 2 }, 0.5, 1);   // green 2 = half of stage 2 + 1 s
			int index = lp.CapacityAndSaturationStart(1);
			lp.CapacityAndSaturationStage(index, new List<int> { 1 }, 0.0005);   // green 1 = half of stage 1 (in ms) + 2 s
			lp.CapacityAndSaturationFinish(index, 2);
			Assert.True(lp.Compute(false));

			Assert.Equal(100000.0 / 3, lp.GetGreenForStage(1), 3);
			Assert.Equal(lp.GetGreenForStage(2) / 2000 + 1, lp.GetGreenForSG(2), 6);
			Assert.Equal(lp.GetGreenForStage(1) / 2000 + 2, lp.GetGreenForSG(1), 6);
		}

		[Fact]
		public void ConstraintsThatCannotHoldOrDoNotBoundTheTargetAreReported()
		{
			// min greens of 2 x 20 s in a ring of a 30 s cycle: no solution
			VistroRbcOptimizationData data = new VistroRbcOptimizationData();
			data.AddSgData(1, 20, 60, 3, 1, 0, 0);
			data.AddSgData(2, 20, 60, 3, 1, 0, 0);
			VistroRbcOptimization rbc = new VistroRbcOptimization(data.SignalgroupData, data.OverlapData, 1);
			rbc.SetTargetFunction();
			rbc.RestrictMinGreen(1, 20);
			rbc.RestrictMinGreen(2, 20);
			rbc.SetVolumeForSingleSg(1, 0.5, 5);
			rbc.SetVolumeForSingleSg(2, 0.5, 5);
			rbc.SetSignalgroupsToBarrier(0, new List<int> { 1, 2 }, 8);
			rbc.SetBarriersToCycletime(30);
			Assert.False(rbc.Compute(false));
			Assert.True(rbc.IsEmpty);

			// no demand restricts the reserve: unbounded
			SignalControl signalControl = new SignalControl(1);
			signalControl.AddSignalGroup(1);
			StageProgramOptimization stages = new StageProgramOptimization(signalControl.SignalGroups, new List<SignalStatePair> { new SignalStatePair(1, 0) });
			stages.SetTargetFunction();
			stages.RestrictMinStageDuration(new Dictionary<int, int> { { 1, 5000 } });
			stages.RestrictStageDuration(50000);
			Assert.False(stages.Compute(false));
			Assert.True(stages.IsUnbounded);
		}

		[Fact]
		public void AWorseStepKeepsTheBestProgramAndAMuchWorseOneEndsTheOptimization()
		{
			SignalControl signalControl = new SignalControl(1);
			Configuration configuration = new Configuration();
			License license = new License(PackageType.Epics);
			BuildStageProgram(signalControl, configuration, new UserConfiguration(license, "Host"));
			signalControl.Optimization.SignalProgramId = 1;
			SignalControlOptimizationComputation optimization = new SignalControlOptimizationComputation(signalControl, configuration, null, license);
			Assert.True(optimization.IsOptimizationPossible());

			// mean delays per vehicle: 17.5 s, then 10 % worse (kept going), then 50 % worse (stop)
			foreach (double factor in new[] { 1.0, 1.1, 1.5 })
			{
				signalControl.Optimization.SimulationResults.Clear();
				signalControl.Optimization.AddSimulationResult(1, 20 * 900 * factor);
				signalControl.Optimization.GetSimulationResult(1).VehicleCount = 900;
				signalControl.Optimization.AddSimulationResult(2, 10 * 300 * factor);
				signalControl.Optimization.GetSimulationResult(2).VehicleCount = 300;
				Assert.True(optimization.DoOptimizationStep());
				Assert.Equal(17.5, signalControl.GetSignalProgram(0).Fitness, 6);
				Assert.Equal(factor < 1.5, signalControl.Optimization.ContinueOptimization);
			}
			Assert.Equal(53000, ((StageProgram)signalControl.GetSignalProgram(1)).Interstages.Single(pair => pair.State == 2).Time);

			Assert.True(optimization.StopOptimization(false));
			StageProgram kept = (StageProgram)signalControl.GetSignalProgram(1);
			Assert.Equal(17.5, kept.Fitness, 6);
			Assert.Equal(55000, kept.Interstages.Single(pair => pair.State == 2).Time);
		}

		[Fact]
		public void OptimizationIsRefusedWithoutLicenceOrStageProgram()
		{
			SignalControl signalControl = new SignalControl(1);
			Configuration configuration = new Configuration();
			BuildStageProgram(signalControl, configuration, new UserConfiguration(new License(PackageType.Full), "Host"));
			signalControl.AddSignalProgram(new SignalProgram(2));
			using (DialogDriver driver = new DialogDriver(null))
			{
				signalControl.Optimization.SignalProgramId = 1;
				Assert.False(new SignalControlOptimizationComputation(signalControl, configuration, null, new License(PackageType.Simple)).IsOptimizationPossible());
				signalControl.Optimization.SignalProgramId = 2;
				Assert.False(new SignalControlOptimizationComputation(signalControl, configuration, null, new License(PackageType.Full)).IsOptimizationPossible());

				Assert.Equal(2, driver.MessageBoxTexts.Count);
				Assert.StartsWith("No appropriate license found", driver.MessageBoxTexts[0]);
				Assert.Equal("Signal program 2 is not a stage based signal program. The optimization only works for stage based signal programs.", driver.MessageBoxTexts[1]);
			}
			Assert.Null(signalControl.GetSignalProgram(0));
		}

		/// <summary>
		/// README: two signal groups, each green in its own stage, interstages 1 (stage 1 -> 2) and 2 (stage 2 -> 1),
		/// and stage program 1 of 60 s with the interstages at 25 s and 55 s.
		/// </summary>
		private static void BuildStageProgram(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration)
		{
			IntergreenMatrix intergreens = signalControl.AddIntergreenMatrix(1);
			signalControl.DefaultIntergreenMatrix = 1;
			for (int id = 1; id <= 2; id++)
			{
				signalControl.AddSignalGroup(id).DefaultSignalSequence = SignalStateSequence.GERMANY_CAR;
				intergreens.AddItem(new IntergreenItem(id, 3 - id, 5000));
			}
			for (int id = 1; id <= 2; id++)
			{
				Stage stage = signalControl.AddStage(id);
				stage.AddSignalGroupActivation(1, id == 1 ? StageActivation.On : StageActivation.Off);
				stage.AddSignalGroupActivation(2, id == 2 ? StageActivation.On : StageActivation.Off);
			}
			for (int id = 1; id <= 2; id++)
			{
				InterstageProgram interstage = new InterstageProgram(id, id, 3 - id);
				interstage.Intergreens = 1;
				interstage.CreateSignalGroupPrograms(signalControl, configuration, userConfiguration);
				signalControl.AddInterstageProgram(interstage);
			}
			StageProgram program = signalControl.AddStageProgram(1);
			program.CycleTime = 60000;
			program.Intergreens = 1;
			program.AddInterstages(new List<SignalStatePair> { new SignalStatePair(1, 25000), new SignalStatePair(2, 55000) });
			program.InitializeOptimal(signalControl, configuration, userConfiguration);
		}
	}
}
