/*
 * Exercises stage editing and stage sequences through a TestFrame around the main form.
 * CreateFrame builds four signal groups and an intergreen matrix, and AddStages adds three stages.
 * The tests then act on views the way clicks and drags do, partly by reading private fields and
 * invoking protected handlers by name through TestFrame. Results are checked on the SignalControl
 * model, the grids, the tree nodes, exported files and the command processor's undo and redo. The
 * last tests run commands directly and check a polyline helper.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The stages (EditStageAssignmentView with its activation grid and stage pictures) and the stage
	/// sequence (EditStageSequenceView: dragging stages into a sequence, creating its interstages, exporting it).
	/// </summary>
	public class StagesTests
	{
		[Fact]
		public void StagesAreCreatedAndActivatedInTheGridAndInThePictureUndoably()
		{
			using (TestFrame frame = CreateFrame())
			{
				EditStageAssignmentView view = frame.Open<EditStageAssignmentView>();
				// Each New stage click is its own undoable command; the third undo at the end
				// relies on this when it removes only the third stage.
				for (int i = 0; i < 3; i++)
				{
					frame.ToolbarButton("New stage").PerformClick();
					Application.DoEvents();
				}
				SignalControl signalControl = frame.SignalControl;
				Assert.Equal(3, signalControl.Stages.Count);
				// The activation grid has one column per stage and one row per signal group: three
				// stages give 3 columns, and K1..K4 give 4 rows.
				StageActivationDataGridView grid = TestFrame.Field<StageActivationDataGridView>(view, "dataAssignments_");
				Assert.Equal(3, grid.Columns.Count);
				Assert.Equal(4, grid.Rows.Count);

				// a click on the cell of K1 in stage 2 activates it
				Assert.True(grid.ToggleActivation(0, 1));
				Assert.Equal(StageActivation.On, signalControl.GetStage(2).GetSignalGroupActivation(1));
				Assert.Equal(StageActivation.On, grid.Rows[0].Cells[1].Value);

				// a click on the arrow of K1 (the north leg) in the picture of stage 1 makes it of no concern there
				StageSequenceDataGridView pictures = TestFrame.Field<StageSequenceDataGridView>(view, "dataStages_");
				pictures.Refresh();
				StageCell cell = CellOf(pictures, signalControl.GetStage(1));
				Rectangle bounds = pictures.GetCellDisplayRectangle(cell.ColumnIndex, cell.RowIndex, false);
				Point arrow = FindSignalGroup(cell, bounds.Size, 1);
				Assert.True(arrow.Y < bounds.Height / 2);
				Assert.Equal(0, cell.GetSignalGroupAt(5, bounds.Height - 5));
				// Clicking K1's arrow turns its Off in stage 1 into Unknown, and the grid cell for
				// stage 1 follows.
				Assert.True(cell.ChangeActivation(cell.GetSignalGroupAt(arrow.X, arrow.Y)));
				Assert.Equal(StageActivation.Unknown, signalControl.GetStage(1).GetSignalGroupActivation(1));
				Assert.Equal(StageActivation.Unknown, grid.Rows[0].Cells[0].Value);

				// Undos run newest first: the picture change back to Off, then the grid toggle
				// back to Off, then the third stage. The grid is fetched again from the current
				// view and has two columns.
				frame.Undo();
				Assert.Equal(StageActivation.Off, signalControl.GetStage(1).GetSignalGroupActivation(1));
				frame.Undo();
				Assert.Equal(StageActivation.Off, signalControl.GetStage(2).GetSignalGroupActivation(1));
				frame.Undo();
				Assert.Equal(2, signalControl.Stages.Count);
				Assert.Equal(2, TestFrame.Field<StageActivationDataGridView>(frame.Form.CurrentView, "dataAssignments_").Columns.Count);
				frame.Redo();
				Assert.Equal(3, signalControl.Stages.Count);
			}
		}

		[Fact]
		public void ActivationsAgainstTheIntergreensAreMarked()
		{
			using (TestFrame frame = CreateFrame())
			{
				AddStages(frame.SignalControl);
				EditStageAssignmentView view = frame.Open<EditStageAssignmentView>();
				StageActivationDataGridView grid = TestFrame.Field<StageActivationDataGridView>(view, "dataAssignments_");
				// Stage 1 holds K1 and K2, which have no intergreen with each other, so the grid
				// starts valid.
				Assert.True(grid.ValidateStageActivationGrid(frame.Form.Configuration));

				// K3 in stage 1 beside K1 and K2, which have intergreen times with it
				Assert.True(grid.ToggleActivation(2, 0));
				// The conflict is marked on both sides, the K3 and K1 cells of stage 1. K3's own
				// cell in stage 2 stays unmarked.
				Assert.NotEqual(string.Empty, grid.Rows[2].Cells[0].ErrorText);
				Assert.NotEqual(string.Empty, grid.Rows[0].Cells[0].ErrorText);
				Assert.Equal(string.Empty, grid.Rows[2].Cells[1].ErrorText);

				// without a default intergreen matrix there is no conflict
				ComboBox matrices = TestFrame.Field<ComboBox>(view, "cmbIntergreenMatrices_");
				// Index 0 of the matrix box maps to matrix id 0, and the same activations then
				// validate.
				matrices.SelectedIndex = 0;
				Assert.Equal(0, frame.SignalControl.DefaultIntergreenMatrix);
				Assert.True(grid.ValidateStageActivationGrid(frame.Form.Configuration));
			}
		}

		[Fact]
		public void SequenceIsDraggedTogetherAndItsInterstagesAreCreated()
		{
			using (TestFrame frame = CreateFrame())
			{
				SignalControl signalControl = frame.SignalControl;
				AddStages(signalControl);
				EditStageSequenceView view = frame.Open<EditStageSequenceView>();
				// Dropping stages 1, 2 and 3 gives them positions 1 to 3 in the sequence.
				EditStageSequenceDataGridView sequence = DragSequence(view, signalControl, 1, 2, 3);
				Assert.Equal(new[] { 1, 2, 3 }, TestFrame.Ids(sequence.Stages));
				Assert.Equal(new[] { 1, 2, 3 }, Positions(sequence));

				// ClickInterstage on a missing interstage creates the one from stage i to the
				// next, with the last wrapping around. This gives 1→2, 2→3 and 3→1, each with a
				// nonzero cycle time and a tree node.
				for (int i = 0; i < 3; i++)
				{
					sequence.ClickInterstage(i);
				}
				List<InterstageProgram> interstages = sequence.Interstages;
				Assert.Equal(3, signalControl.InterstagePrograms.Count);
				int[,] fromTo = { { 1, 2 }, { 2, 3 }, { 3, 1 } };
				for (int i = 0; i < 3; i++)
				{
					Assert.Equal(fromTo[i, 0], interstages[i].FromStage);
					Assert.Equal(fromTo[i, 1], interstages[i].ToStage);
					Assert.NotEqual(0, interstages[i].CycleTime);
					Assert.NotNull(frame.FindNode<EditInterstageView>(interstages[i].Id));
				}

				// removing a stage from the sequence leaves the interstages that still lead to the next stage
				sequence.RemoveStage(1);
				Assert.Equal(new[] { 1, 3 }, TestFrame.Ids(sequence.Stages));
				// With stage 2 removed, slot 0 would need 1→3, which does not exist, so it is
				// null; slot 1 keeps the 3→1 program.
				Assert.Null(sequence.Interstages[0]);
				Assert.Equal(interstages[2], sequence.Interstages[1]);

				// a click on an existing interstage opens it
				sequence.ClickInterstage(1);
				Application.DoEvents();
				Assert.IsType<EditInterstageView>(frame.Form.CurrentView);

				// One undo leaves two of the three interstage programs.
				frame.Undo();
				Assert.Equal(2, signalControl.InterstagePrograms.Count);
			}
		}

		[Fact]
		public void StagePicturesAreExportedToPngAndSvg()
		{
			using (TestFrame frame = CreateFrame())
			{
				SignalControl signalControl = frame.SignalControl;
				AddStages(signalControl);
				EditStageSequenceView view = frame.Open<EditStageSequenceView>();
				EditStageSequenceDataGridView sequence = DragSequence(view, signalControl, 1, 2);

				// Both files go to the temp folder and are deleted first, so File.Exists proves
				// that this export wrote them. The same menu item writes PNG and SVG, depending on
				// the file name the driver supplies.
				string png = Path.Combine(Path.GetTempPath(), "vissig-stages-test.png");
				string svg = Path.ChangeExtension(png, ".svg");
				frame.Form.UserConfiguration.ExportStageWidth = 100;
				using (DialogDriver driver = new DialogDriver(frame.Form))
				{
					foreach (string file in new[] { png, svg })
					{
						File.Delete(file);
						driver.FileNames = file;
						sequence.ContextMenuStrip.Items["exportMenu"].PerformClick();
						Application.DoEvents();
						Assert.True(File.Exists(file));
					}
					Assert.Empty(driver.RunDialogMessages);
				}

				// stage 1 activates K1 (its arrow green), stage 2 deactivates it (red)
				using (System.Drawing.Bitmap image = new System.Drawing.Bitmap(png))
				{
					// With ExportStageWidth 100, the image holds a 10 px margin, a 100 px picture,
					// a 10 px gap, a 100 px picture and a 10 px margin: 230 = 2 * 110 + 10. The
					// CountPixels windows at x 10 and 120 therefore each cover one picture.
					Assert.Equal(2 * 110 + 10, image.Width);
					Assert.True(CountPixels(image, 10, Color.Green) > CountPixels(image, 10, Color.Red));
					Assert.True(CountPixels(image, 120, Color.Red) > CountPixels(image, 120, Color.Green));
				}
				string text = File.ReadAllText(svg);
				Assert.Contains("<svg", text);
				// #008000 and #FF0000 are the RGB values of Color.Green and Color.Red, the colours
				// checked in the PNG.
				Assert.Contains("#008000", text);
				Assert.Contains("#FF0000", text);
			}
		}

		[Fact]
		public void CommandsCheckTheirObjectsAndUndoExactly()
		{
			using (TestFrame frame = CreateFrame())
			{
				SignalControl signalControl = frame.SignalControl;
				Configuration configuration = frame.Form.Configuration;
				UserConfiguration userConfiguration = frame.Form.UserConfiguration;
				Dictionary<int, StageActivation> activations = new Dictionary<int, StageActivation>();
				activations.Add(1, StageActivation.On);
				// Stage 5 gets K1 On, and K2, absent from the activations, reads Unknown. A second
				// stage with id 5 is refused.
				Assert.True(frame.Do(new AddStageCommand(signalControl, configuration, userConfiguration, 5, "Main", activations)));
				Assert.False(frame.Do(new AddStageCommand(signalControl, configuration, userConfiguration, 5, "Again", activations)));
				Stage stage = signalControl.GetStage(5);
				Assert.Equal(StageActivation.On, stage.GetSignalGroupActivation(1));
				Assert.Equal(StageActivation.Unknown, stage.GetSignalGroupActivation(2));

				Assert.True(frame.Do(new ChangeSignalGroupActivationInStageCommand(signalControl, 5, 2, StageActivation.Off)));
				// Stage 6 does not exist, so this command fails and is not recorded; the undo that
				// follows therefore reverts the Off set on stage 5.
				Assert.False(frame.Do(new ChangeSignalGroupActivationInStageCommand(signalControl, 6, 2, StageActivation.Off)));
				frame.Form.CommandProcessor.Undo();
				Assert.Equal(StageActivation.Unknown, stage.GetSignalGroupActivation(2));

				// The interstage program needs both stages to exist. Once stage 6 has K1 Off, it
				// is created with a signal group program for K1, the only group that is On or Off
				// in both stages.
				Assert.False(frame.Do(new AddInterstageProgramCommand(signalControl, configuration, userConfiguration, 1, "5-6", 5, 6)));
				signalControl.AddStage(6).AddSignalGroupActivation(1, StageActivation.Off);
				Assert.True(frame.Do(new AddInterstageProgramCommand(signalControl, configuration, userConfiguration, 1, "5-6", 5, 6)));
				InterstageProgram program = signalControl.GetInterstageProgram(1);
				Assert.NotNull(program.GetSignalGroupProgram(1));
				Assert.Null(program.GetSignalGroupProgram(2));
				frame.Form.CommandProcessor.Undo();
				Assert.Null(signalControl.GetInterstageProgram(1));
				// Redo restores the very same InterstageProgram instance, not a rebuilt one.
				frame.Form.CommandProcessor.Redo();
				Assert.Same(program, signalControl.GetInterstageProgram(1));
			}
		}

		[Fact]
		public void CurvedArrowAlsoRunsStraightThroughTheIntersection()
		{
			// from the north leg straight on to the south leg: the two lines are parallel
			List<Utils.Vector> polyline = Utils.MathUtils.GetCirclePolyline(5, new Utils.Line(0, 0, 0, 10), new Utils.Line(0, 20, 0, 30),
				new Utils.Vector(0, 15), new Utils.Vector(5, 15));
			// Both lines lie on x = 0, so the five points run straight from the end of the first
			// line, (0,10), to the start of the second, (0,20).
			Assert.Equal(5, polyline.Count);
			Assert.Equal(new Utils.Vector(0, 10), polyline[0]);
			Assert.Equal(new Utils.Vector(0, 20), polyline[4]);
			Assert.All(polyline, point => Assert.Equal(0, point.X, 6));
		}

		/// <summary>
		/// Four signal groups K1..K4 with the German car sequence; K1 comes from the north leg; K1 and K2 have
		/// intergreen times with K3 and K4 in the default intergreen matrix.
		/// </summary>
		private static TestFrame CreateFrame()
		{
			TestFrame frame = new TestFrame(PackageType.Full);
			SignalControl signalControl = frame.SignalControl;
			for (int id = 1; id <= 4; id++)
			{
				// Each of K1..K4 uses the German car sequence. K1's North-to-South mapping is what
				// puts its arrow in the upper half of the stage pictures.
				signalControl.AddSignalGroup(id).Name = "K" + id;
				signalControl.GetSignalGroup(id).DefaultSignalSequence = SignalStateSequence.GERMANY_CAR;
			}
			signalControl.GetSignalGroup(1).AddMapping(new SignalGroupMapping(Orientation.North, Orientation.South));
			IntergreenMatrix matrix = signalControl.AddIntergreenMatrix(1);
			// Intergreens of 5000 ms run both ways between each of K1, K2 and each of K3, K4, so a
			// stage holding one of each conflicts. K1 with K2 and K3 with K4 have none.
			foreach (int clearing in new[] { 1, 2 })
			{
				foreach (int entering in new[] { 3, 4 })
				{
					matrix.AddItem(new IntergreenItem(clearing, entering, 5000));
					matrix.AddItem(new IntergreenItem(entering, clearing, 5000));
				}
			}
			signalControl.DefaultIntergreenMatrix = 1;
			return frame;
		}

		/// <summary>
		/// Stage 1 activates K1 and K2, stage 2 K3, stage 3 K4; each deactivates the others.
		/// </summary>
		private static void AddStages(SignalControl signalControl)
		{
			// The decimal digits of each entry list the activated signal groups: stage 1's 12
			// contains "1" and "2", so K1 and K2 are On and K3, K4 Off. Index 0 is unused, and
			// digit matching only works for ids 1 to 9.
			int[] activated = { 0, 12, 3, 4 };
			for (int id = 1; id <= 3; id++)
			{
				Stage stage = signalControl.AddStage(id);
				for (int signalGroup = 1; signalGroup <= 4; signalGroup++)
				{
					bool isOn = activated[id].ToString().Contains(signalGroup.ToString());
					stage.AddSignalGroupActivation(signalGroup, isOn ? StageActivation.On : StageActivation.Off);
				}
			}
		}

		/// <summary>
		/// Selects the stages in the view's stage grid in the given order and drops them on the sequence grid,
		/// as dragging them does.
		/// </summary>
		private static EditStageSequenceDataGridView DragSequence(EditStageSequenceView view, SignalControl signalControl, params int[] stageIds)
		{
			StageSequenceDataGridView stages = TestFrame.Field<StageSequenceDataGridView>(view, "dataStages_");
			// Clearing first leaves only the requested stages selected. Setting Selected and
			// raising OnSelectionChanged for each stage in turn lets the view record them in
			// selectedStages_ in that order, which becomes the sequence order.
			stages.ClearSelection();
			foreach (int id in stageIds)
			{
				// as a Ctrl+click does
				CellOf(stages, signalControl.GetStage(id)).Selected = true;
				TestFrame.Invoke(stages, "OnSelectionChanged", EventArgs.Empty);
			}
			List<StageUsage> dragged = TestFrame.Field<List<StageUsage>>(view, "selectedStages_");

			EditStageSequenceDataGridView sequence = TestFrame.Field<EditStageSequenceDataGridView>(view, "dataSequence_");
			DragEventArgs args = new DragEventArgs(new DataObject(dragged), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
			TestFrame.Invoke(sequence, "OnDragDrop", args);
			return sequence;
		}

		private static StageCell CellOf(DataGridView grid, Stage stage)
		{
			// Searches every cell for a StageUsage of the given stage, and returns null when no
			// cell shows it.
			foreach (DataGridViewRow row in grid.Rows)
			{
				foreach (DataGridViewCell cell in row.Cells)
				{
					StageUsage stageUsage = cell.Value as StageUsage;
					if (stageUsage != null && stageUsage.Stage == stage)
					{
						return (StageCell)cell;
					}
				}
			}
			return null;
		}

		private static Point FindSignalGroup(StageCell cell, Size size, int signalGroupId)
		{
			// Scans every second pixel, row by row from the top, and returns the first hit, the
			// group's topmost sampled point. It throws when the group is not drawn.
			for (int y = 0; y < size.Height; y += 2)
			{
				for (int x = 0; x < size.Width; x += 2)
				{
					if (cell.GetSignalGroupAt(x, y) == signalGroupId)
					{
						return new Point(x, y);
					}
				}
			}
			throw new InvalidOperationException("Signal group " + signalGroupId + " not in the picture");
		}

		private static int CountPixels(System.Drawing.Bitmap image, int left, Color color)
		{
			int count = 0;
			// Counts exact ARGB matches in a 100 × 100 square starting at (left, 10).
			for (int x = left; x < left + 100; x++)
			{
				for (int y = 10; y < 110; y++)
				{
					if (image.GetPixel(x, y).ToArgb() == color.ToArgb())
					{
						count++;
					}
				}
			}
			return count;
		}

		private static int[] Positions(EditStageSequenceDataGridView sequence)
		{
			List<int> positions = new List<int>();
			// Collects each StageUsage's Position in sequence order.
			foreach (StageUsage stageUsage in sequence.StageUsages)
			{
				positions.Add(stageUsage.Position);
			}
			return positions.ToArray();
		}
	}
}
