/*
 * Tests the Spinnaker import of a phase times CSV and an optional timing plans CSV, both written
 * into a temporary folder per test. The import runs either through the File menu or by calling
 * SpinnakerImporter.CheckFiles and then DoImport on a new SignalControl. On the menu path, a
 * DialogDriver supplies the quoted file names; on both paths, it collects message box texts. The
 * tests check the signal groups, stages, intergreens, interstages and stage programs built from
 * the sample data. They also check that a malformed row or a plan of another intersection is
 * reported in a message.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The Spinnaker import (SpinnakerImporter) from MainForm's File menu.
	/// </summary>
	public class SpinnakerImportTests : IDisposable
	{
		// Eight NEMA phases in two rings and two barriers (BRP: barrier, ring, position), pedestrians beside 2, 4, 6 and 8.
		private static readonly string[] phaseTimes_ =
		{
			"RECORDNAME,INTID,D1,D2,D3,D4,D5,D6,D7,D8",
			"BRP,17,111,112,211,212,121,122,221,222",
			"MinGreen,17,5,10,5,10,5,10,5,10",
			"Yellow,17,3,4,3,4,3,4,3,4",
			"AllRed,17,1,2,1,2,1,2,1,2",
			"Walk,17,0,7,0,7,0,7,0,7",
			"DontWalk,17,0,12,0,12,0,12,0,12",
		};

		/// <summary>
		/// One plan for intersection 17, with a cycle of 100 and an offset of 10, which the first
		/// test reads as 100000 and 10000 ms.
		/// </summary>
		private static readonly string[] timingPlans_ =
		{
			"PLANID,INTID,S1,S2,S3,S4,S5,S6,S7,S8,CYCLE,OFFSET",
			"\"AM peak\",17,15,35,15,35,20,30,20,30,100,10",
		};

		/// <summary>
		/// xUnit creates a new instance per test, so each test gets its own folder, and the GUID
		/// keeps the name unique.
		/// </summary>
		private readonly string folder_ = Path.Combine(Path.GetTempPath(), "vissig-spinnaker-" + Guid.NewGuid().ToString("N"));

		public SpinnakerImportTests()
		{
			Directory.CreateDirectory(folder_);
		}

		public void Dispose()
		{
			// Deletes the folder and every file the test wrote into it.
			Directory.Delete(folder_, true);
		}

		[Fact]
		public void FileMenuImportsPhaseTimesAndTimingPlans()
		{
			string phase = Write("phase.csv", phaseTimes_);
			string plans = Write("plans.csv", timingPlans_);
			// The Full and Epics packages are combined as flags for this frame.
			using (TestFrame frame = new TestFrame(PackageType.Full | PackageType.Epics))
			using (DialogDriver driver = new DialogDriver(frame.Form, "\"" + plans + "\" \"" + phase + "\""))
			{
				// The driver answers the file dialog with both paths, plans first. An empty
				// MessageBoxTexts means the import showed no message.
				frame.ClickFileMenu("Spinnaker import...");
				Assert.Empty(driver.MessageBoxTexts);

				SignalControl sc = frame.SignalControl;
				Assert.Equal("Intersection_17", sc.Name);
				// Pedestrian groups take the vehicle id plus 100, and only D2, D4, D6 and D8 have
				// non-zero Walk and DontWalk values.
				Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7, 8, 102, 104, 106, 108 }, sc.SignalGroups.Select(g => g.Id).OrderBy(id => id));
				SignalGroup d2 = sc.GetSignalGroup(2);
				// D2's MinGreen 10, Yellow 4 and AllRed 2 seconds become its default lengths in
				// milliseconds. The pedestrian group's amber takes DontWalk, 12 s.
				Assert.Equal(new[] { 10000, 4000, 2000 }, new[] { SignalState.GREEN, SignalState.AMBER, SignalState.RED }.Select(s => d2.GetDefaultSignalStateLength(s, 0)));
				Assert.Equal("D2 Ped", sc.GetSignalGroup(102).Name);
				Assert.Equal(12000, sc.GetSignalGroup(102).GetDefaultSignalStateLength(SignalState.AMBER, 0));

				// stages: one per pair of the two rings in a barrier, plus the pedestrian variants
				Assert.Equal(new[] { 2, 6 }, GreenIn(sc, 4));
				Assert.Equal(new[] { 2, 6, 102, 106 }, GreenIn(sc, 40));
				Assert.Equal(18, sc.Stages.Count);

				// intergreens: amber + all red of the clearing group, none between groups green together
				IntergreenMatrix matrix = sc.GetIntergreenMatrix(1);
				// D1 and D5 (BRP 111 and 121) share barrier 1 in the two rings, so they have no
				// intergreen. D2 to D3 is D2's 4 s yellow plus 2 s all red.
				Assert.Null(matrix.GetItem(1, 5));
				Assert.Equal(6000, matrix.GetItem(2, 3).Time);
				// interstages computed with it: 8 -> 1 clears D4 and D8 (4 s yellow + 2 s all red)
				Assert.Equal(1, sc.DefaultIntergreenMatrix);
				Assert.Equal(6000, sc.GetInterstageProgram(8, 1).CycleTime);
				Assert.Equal(36, sc.InterstagePrograms.Count);

				// the timing plan: the program without pedestrian stages and the one with them
				StageProgram regular = (StageProgram)sc.GetSignalProgram(11);
				Assert.Equal("AM peak without pedestrians", regular.Name);
				Assert.Equal(100000, regular.CycleTime);
				Assert.Equal(10000, regular.Offset);
				// Each entry names an interstage's from and to stage and its start time within the
				// 100 s cycle.
				Assert.Equal(new[] { "1-3@11000", "3-4@16000", "4-5@44000", "5-7@61000", "7-8@66000", "8-1@94000" },
					regular.Interstages.Select(p => sc.GetInterstageProgram(p.State).FromStage + "-" + sc.GetInterstageProgram(p.State).ToStage + "@" + p.Time));
				StageProgram withPedestrians = (StageProgram)sc.GetSignalProgram(1);
				Assert.Equal("AM peak", withPedestrians.Name);
				Assert.Equal(10, withPedestrians.Interstages.Count);
				string errorText;
				// The errorText out value is only needed when validation fails.
				Assert.True(withPedestrians.ValidateEpicsActiveInterstages(sc, out errorText));

				TreeNode programs = frame.Form.NavigationTree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Signal programs");
				Assert.Equal(2, programs.Nodes.Count);
			}

			// eleven plans: the programs without pedestrian stages follow at 100 + n, none is lost
			string elevenPlans = Write("plans11.csv", new[] { timingPlans_[0] }.Concat(Enumerable.Range(1, 11).Select(n => timingPlans_[1].Replace("AM peak", "Plan " + n))).ToArray());
			SignalControl sc11 = new SignalControl(1);
			// With no form, the driver serves to collect the message box texts of the direct
			// import.
			using (DialogDriver driver = new DialogDriver(null))
			{
				SpinnakerImporter importer = new SpinnakerImporter();
				Assert.True(importer.CheckFiles(new[] { phase, elevenPlans }));
				importer.DoImport(sc11, new Configuration(), new UserConfiguration(new License(PackageType.Full), "Vissig"));
				Assert.Empty(driver.MessageBoxTexts);
			}
			Assert.Equal(22, sc11.SignalPrograms.Count);
			Assert.Equal("Plan 1 without pedestrians", sc11.GetSignalProgram(101).Name);
			Assert.Equal("Plan 11", sc11.GetSignalProgram(11).Name);
		}

		[Fact]
		public void CheckFilesRefusesAnythingButPhaseTimesAndTheirTimingPlans()
		{
			string phase = Write("phase.csv", phaseTimes_);
			string plans = Write("plans.csv", timingPlans_);
			string otherPlans = Write("plans18.csv", timingPlans_[0], timingPlans_[1].Replace(",17,", ",18,"));
			string noHeader = Write("noheader.csv", phaseTimes_.Skip(1).ToArray());

			// Phase times alone, or with one plans file of the same intersection, pass. A second
			// plans file, plans alone, two phase files, plans of intersection 18 or a file without
			// its header row are refused.
			Assert.True(new SpinnakerImporter().CheckFiles(new[] { phase }));
			Assert.False(new SpinnakerImporter().CheckFiles(new[] { phase, plans, plans }));
			Assert.False(new SpinnakerImporter().CheckFiles(new[] { plans }));
			Assert.False(new SpinnakerImporter().CheckFiles(new[] { phase, phase }));
			Assert.False(new SpinnakerImporter().CheckFiles(new[] { phase, otherPlans }));
			Assert.False(new SpinnakerImporter().CheckFiles(new[] { noHeader }));

			using (TestFrame frame = new TestFrame(PackageType.Full))
			using (DialogDriver driver = new DialogDriver(frame.Form, "\"" + phase + "\" \"" + otherPlans + "\""))
			{
				// Through the menu, the refusal shows one message and imports no signal group.
				frame.ClickFileMenu("Spinnaker import...");
				Assert.Contains("timing plans file of the same intersection", Assert.Single(driver.MessageBoxTexts));
				Assert.Empty(frame.SignalControl.SignalGroups);
			}
		}

		[Fact]
		public void ARowBreakingTheFormatStopsTheImportWithItsMessage()
		{
			// Each case breaks one row: a wrong INTID, a non-integer value, nine values where the
			// header has ten fields, or an invalid BRP value.
			Assert.Contains("MinGreen has intersection ID 18. Expected: 17.", ImportBroken(2, "MinGreen,18,5,10,5,10,5,10,5,10"));
			Assert.Contains("Yellow has non-integer value 3.5.", ImportBroken(3, "Yellow,17,3.5,4,3,4,3,4,3,4"));
			Assert.Contains("AllRed has 9 values. Expected: 10.", ImportBroken(4, "AllRed,17,1,2,1,2,1,2,1"));
			Assert.Contains("Invalid BRP value 131 found.", ImportBroken(1, "BRP,17,111,112,211,212,131,122,221,222"));
		}

		[Fact]
		public void ATimingPlanOfAnotherIntersectionKeepsThePhaseTimesAndAddsNoProgram()
		{
			string phase = Write("phase.csv", phaseTimes_);
			// PM matches intersection 17 and Night claims 18. DoImport reports Night in one
			// message but still builds the stages and both PM programs.
			string plans = Write("plans.csv", timingPlans_[0], "\"PM\",17,15,35,15,35,20,30,20,30,100,0", "\"Night\",18,15,35,15,35,20,30,20,30,100,0");
			SignalControl sc = new SignalControl(1);
			using (DialogDriver driver = new DialogDriver(null))
			{
				SpinnakerImporter importer = new SpinnakerImporter();
				Assert.True(importer.CheckFiles(new[] { phase, plans }));
				importer.DoImport(sc, new Configuration(), new UserConfiguration(new License(PackageType.Full), "Vissig"));
				Assert.Contains("\"Night\" has intersection ID 18. Expected: 17.", Assert.Single(driver.MessageBoxTexts));
			}
			Assert.Equal(18, sc.Stages.Count);
			Assert.Equal(new[] { "PM", "PM without pedestrians" }, sc.SignalPrograms.Select(p => p.Name).OrderBy(n => n));
		}

		/// <summary>
		/// Imports the phase times with one line replaced; returns the message shown. The import stops before the stages.
		/// </summary>
		private string ImportBroken(int lineIndex, string line)
		{
			// The cloned array keeps the shared static sample unchanged for other calls, and each
			// call overwrites broken.csv.
			string[] lines = (string[])phaseTimes_.Clone();
			lines[lineIndex] = line;
			string phase = Write("broken.csv", lines);
			SignalControl sc = new SignalControl(1);
			using (DialogDriver driver = new DialogDriver(null))
			{
				SpinnakerImporter importer = new SpinnakerImporter();
				// CheckFiles accepts each broken file, so the fault surfaces in DoImport, which
				// leaves Stages empty and shows exactly one message.
				Assert.True(importer.CheckFiles(new[] { phase }));
				importer.DoImport(sc, new Configuration(), new UserConfiguration(new License(PackageType.Full), "Vissig"));
				Assert.Empty(sc.Stages);
				return Assert.Single(driver.MessageBoxTexts);
			}
		}

		private static int[] GreenIn(SignalControl sc, int stageId)
		{
			Stage stage = sc.GetStage(stageId);
			// Returns the ids, in ascending order, of the groups whose activation in the stage is
			// On.
			return sc.SignalGroups.Where(g => stage.GetSignalGroupActivation(g.Id) == StageActivation.On).Select(g => g.Id).OrderBy(id => id).ToArray();
		}

		private string Write(string name, params string[] lines)
		{
			// Writes one line per string into the test folder, replacing a file of the same name,
			// and returns its full path.
			string path = Path.Combine(folder_, name);
			File.WriteAllLines(path, lines);
			return path;
		}
	}
}
