/*
 * Drives the EPICS demand views of signal group 1 through a TestFrame as a user would, and checks
 * the demand objects, their grids and the tree nodes after each step, including undo.
 * FrameWithDetectors sets up the group and a number of detectors, AddDemand adds a demand of one
 * kind from the group's view, and the grids are reached through their private field names. Grids
 * show travel times in seconds while the model holds milliseconds, so a typed 7 becomes 7000. A
 * tree node drawn in red marks a demand the view found invalid.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// The EPICS demand views (individual traffic, pedestrians) from MainForm's tree.
	/// </summary>
	public class EpicsDemandsTests
	{
		[Fact]
		public void ITDemandGetsTwoDetectionPointsOverDetectorsOfTheDetectorsView()
		{
			// Three detectors give ids 1 to 3 to pick as counting detectors.
			using (TestFrame frame = FrameWithDetectors(3))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				EpicsITDemandView view = frame.Open<EpicsITDemandView>(demand.Id);
				DataGridView grid = TestFrame.Field<DataGridView>(view, "dataITDetectionPoints_");
				// A new individual traffic demand starts with one detection point, at a travel
				// time of 1000 ms.
				Assert.Equal(1, grid.Rows.Count);

				// The first entry of the Add split button adds a detection point; here it gets
				// 2000 ms.
				Split(frame, "Add").DropDownItems[0].PerformClick();
				Assert.Equal(new[] { 1000, 2000 }, TravelTimes(demand));

				// Column 3 is the counting detector column; row 0 is the 1000 ms point and row 1
				// the 2000 ms point.
				TestFrame.Choose(grid, 0, 3, 1);
				TestFrame.Choose(grid, 1, 3, 3);
				Assert.Equal(new[] { 1 }, Point(demand, 1000).CountingDetectors.ToArray());
				Assert.Equal(new[] { 3 }, Point(demand, 2000).CountingDetectors.ToArray());
				// Both points now have a counting detector, so the node is not drawn in red.
				Assert.NotEqual(Color.Red, frame.FindNode<EpicsITDemandView>(demand.Id).ForeColor);

				// One undo takes back only the last pick, detector 3 on the 2000 ms point.
				frame.Undo();
				Assert.Empty(Point(demand, 2000).CountingDetectors);
			}
		}

		[Fact]
		public void DetectorsPickedInRowsOutOfTravelTimeOrderStayWithTheirDetectionPoints()
		{
			using (TestFrame frame = FrameWithDetectors(4))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				// The context menu entry adds a second counting detector column, column 4.
				grid.ContextMenuStrip.Items["userAddCountingColumn"].PerformClick();
				Split(frame, "Add").DropDownItems[0].PerformClick();
				// Retiming the added point to 7 s leaves the grid at 1 and 7 s before the next
				// point is added.
				TestFrame.EditCell(grid, 1, 1, "7", 3);
				TestFrame.Choose(grid, 1, 3, 3);
				Split(frame, "Add").DropDownItems[0].PerformClick();
				// The point added now gets 2 s, the gap below 7, but its row goes last, so the
				// rows stand out of travel-time order.
				Assert.Equal(new object[] { 1, 7, 2 }, new[] { grid.Rows[0].Cells[1].Value, grid.Rows[1].Cells[1].Value, grid.Rows[2].Cells[1].Value });

				// the row of the 2 s or 7 s point: refilling the grid puts the rows in travel-time order
				Func<int, DataGridViewRow> row = travelTime => grid.Rows[grid.Rows[1].Cells[1].Value.Equals(travelTime) ? 1 : 2];
				// Detector 4 picked in the last row must reach the 2 s point, and the 7 s point
				// must keep detector 3 wherever its row ended up.
				TestFrame.Choose(grid, 2, 3, 4);
				Assert.Equal(new object[] { 4, 3 }, new[] { row(2).Cells[3].Value, row(7).Cells[3].Value });
				// Row indexes can change after each pick, hence the lookup by travel time for each
				// row used.
				TestFrame.Choose(grid, row(7).Index, 4, 1);
				Assert.Equal(new[] { 4 }, Point(demand, 2000).CountingDetectors.ToArray());
				Assert.Equal(new[] { 3, 1 }, Point(demand, 7000).CountingDetectors.ToArray());

				// the 2 s point moved behind the 7 s point by its travel time, the cell left for another row
				grid.CurrentCell = row(2).Cells[1];
				grid.BeginEdit(true);
				grid.EditingControl.Text = "8";
				grid.NotifyCurrentCellDirty(true);
				// Moving to another row ends the travel time edit and commits 8 s; after DoEvents
				// the grid shows 7 and 8 in rows 1 and 2.
				grid.CurrentCell = grid.Rows[0].Cells[1];
				Application.DoEvents();
				Assert.Equal(new object[] { 7, 8 }, new[] { grid.Rows[1].Cells[1].Value, grid.Rows[2].Cells[1].Value });

				// The row lambda reads the variable grid, so after this reassignment it searches
				// the reopened view's grid.
				grid = TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				// In the reopened view the 8 s point keeps detector 4 with 0 for an empty second
				// column, and the 7 s point keeps 3 and 1.
				Assert.Equal(new object[] { 4, 0, 3, 1 }, new[] { row(8).Cells[3].Value, row(8).Cells[4].Value, row(7).Cells[3].Value, row(7).Cells[4].Value });
			}
		}

		[Fact]
		public void ADetectionPointWithoutCountingDetectorIsFlaggedInvalid()
		{
			using (TestFrame frame = FrameWithDetectors(1))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				TestFrame.Choose(grid, 0, 3, 1);
				Assert.NotEqual(Color.Red, frame.FindNode<EpicsITDemandView>(demand.Id).ForeColor);

				// The new 2000 ms point has no counting detector, so only its row carries the
				// error and the node turns red.
				Split(frame, "Add").DropDownItems[0].PerformClick();
				Assert.Equal("", grid.Rows[0].ErrorText);
				Assert.Contains("at least one counting detector", grid.Rows[1].ErrorText);
				Assert.Equal(Color.Red, frame.FindNode<EpicsITDemandView>(demand.Id).ForeColor);
			}
		}

		[Fact]
		public void PedestrianDemandGetsTwoDetectorsAndLosesOneUndoably()
		{
			using (TestFrame frame = FrameWithDetectors(2))
			{
				EpicsPedDemand demand = AddDemand<EpicsPedDemand>(frame, "Add pedestrian demand");
				EpicsPedDemandView view = frame.Open<EpicsPedDemandView>(demand.Id);
				DataGridView grid = TestFrame.Field<DataGridView>(view, "dataPedestrianDetectors_");
				// A new pedestrian demand starts with one detector row; column 3 takes the
				// detector id.
				TestFrame.Choose(grid, 0, 3, 2);
				frame.ToolbarButton("Add").PerformClick();
				TestFrame.Choose(grid, 1, 3, 1);
				// Detectors are kept in row order, not sorted by id.
				Assert.Equal(new[] { 2, 1 }, demand.PedestrianDetectors.ToArray());

				grid.CurrentCell = grid.Rows[0].Cells[3];
				frame.ToolbarButton("Delete").PerformClick();
				Assert.Equal(new[] { 1 }, demand.PedestrianDetectors.ToArray());
				Assert.Equal(1, grid.Rows.Count);

				// Undo puts detector 2 back at its former place, first, and the grid gets its row
				// back.
				frame.Undo();
				Assert.Equal(new[] { 2, 1 }, demand.PedestrianDetectors.ToArray());
				Assert.Equal(2, grid.Rows.Count);
			}
		}

		[Fact]
		public void ADetectionPointCountsWithTwoDetectorsInASecondColumn()
		{
			using (TestFrame frame = FrameWithDetectors(2))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				grid.ContextMenuStrip.Items["userAddCountingColumn"].PerformClick();
				// With the extra counting column the grid has five columns.
				Assert.Equal(5, grid.Columns.Count);
				TestFrame.Choose(grid, 0, 3, 2);
				TestFrame.Choose(grid, 0, 4, 1);
				Assert.Equal(new[] { 2, 1 }, Point(demand, 1000).CountingDetectors.ToArray());

				// Opening another view and then the demand again rebuilds its grid; the second
				// counting column and its value 1 come back from the demand.
				frame.Open<DetectorsView>();
				grid = TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				Assert.Equal(5, grid.Columns.Count);
				Assert.Equal(1, grid.Rows[0].Cells[4].Value);
			}
		}

		[Fact]
		public void OccupancyAndSubtractionDetectorsAreAddedAndRemoved()
		{
			using (TestFrame frame = FrameWithDetectors(3))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				EpicsITDemandView view = frame.Open<EpicsITDemandView>(demand.Id);
				// Occupancy and subtraction detectors each have their own grid.
				DataGridView occupancy = TestFrame.Field<DataGridView>(view, "dataOccupancyDetectors_");
				DataGridView subtraction = TestFrame.Field<DataGridView>(view, "dataSubtractionDetectors_");
				// The second and third entries of the Add split button add a row to the occupancy
				// and to the subtraction grid.
				Split(frame, "Add").DropDownItems[1].PerformClick();
				TestFrame.Choose(occupancy, 0, 3, 2);
				Split(frame, "Add").DropDownItems[2].PerformClick();
				TestFrame.Choose(subtraction, 0, 3, 3);
				Assert.Equal(new[] { 2 }, demand.OccupancyDetectors.ToArray());
				Assert.Equal(new[] { 3 }, demand.SubtractionDetectors.ToArray());

				occupancy.CurrentCell = occupancy.Rows[0].Cells[3];
				// The Delete split button's second entry removes the current occupancy row.
				Split(frame, "Delete").DropDownItems[1].PerformClick();
				Assert.Empty(demand.OccupancyDetectors);
				Assert.Equal(0, occupancy.Rows.Count);
				frame.Undo();
				Assert.Equal(new[] { 2 }, demand.OccupancyDetectors.ToArray());
			}
		}

		[Fact]
		public void DetectionPointTravelTimeChangesButNotToOneInUse()
		{
			using (TestFrame frame = FrameWithDetectors(1))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				Split(frame, "Add").DropDownItems[0].PerformClick();

				// Typing 1 would give the new point the 1 s of the first point, so the edit is
				// refused with this message.
				TestFrame.EditCell(grid, 1, 1, "1", 3);
				Assert.Equal("The id should be unique.", grid.Rows[1].ErrorText);
				// CancelEdit restores the old value and EndEdit leaves edit mode before the next
				// EditCell.
				grid.CancelEdit();
				grid.EndEdit();
				TestFrame.EditCell(grid, 1, 1, "7", 3);
				Assert.Equal(new[] { 1000, 7000 }, TravelTimes(demand));

				frame.Undo();
				Assert.Equal(new[] { 1000, 2000 }, TravelTimes(demand));
			}
		}

		[Fact]
		public void ITDemandParametersChangeUndoably()
		{
			// No detectors are needed; the second signal group added next gives the competing
			// signal group combo box its second entry, group 2.
			using (TestFrame frame = FrameWithDetectors(0))
			{
				frame.Open<SignalGroupsView>();
				frame.ToolbarButton("Add").PerformClick();
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				EpicsITDemandView view = frame.Open<EpicsITDemandView>(demand.Id);
				TestFrame.Field<NumericUpDown>(view, "numWeight_").Value = 3;
				TestFrame.Field<NumericUpDown>(view, "numNumberLanes_").Value = 2;
				// The 2.5 s set here is held as 2500 ms.
				TestFrame.Field<NumericUpDown>(view, "numTimeRequirement_").Value = 2.5m;
				TestFrame.Field<NumericUpDown>(view, "numMaximumSpeed_").Value = 70;
				ComboBox competing = TestFrame.Field<ComboBox>(view, "cmbCompetingSignalGroup_");
				Assert.Equal(2, competing.Items.Count);
				competing.SelectedIndex = 1;
				// Calling OnClick toggles the box and raises Click as a mouse click would, so the
				// view's click handling runs.
				TestFrame.Invoke(TestFrame.Field<CheckBox>(view, "chkUseFlowProfiles_"), "OnClick", EventArgs.Empty);
				TestFrame.Invoke(TestFrame.Field<CheckBox>(view, "chkAdaptTimeRequirement_"), "OnClick", EventArgs.Empty);

				Assert.Equal(new object[] { 3, 2, 2500, 70, 2, true, true },
					new object[] { demand.Weight, demand.NumberLanes, demand.TimeRequirement, demand.MaximumSpeed,
						demand.CompetingSignalGroup, demand.UseFlowProfiles, demand.AdaptTimeRequirement });
				// Each of the seven changes is one command, so seven undos return every value to
				// the demand's defaults checked next.
				for (int i = 0; i < 7; i++)
				{
					frame.Undo();
				}
				Assert.Equal(new object[] { 1, 1, 2000, 50, 0, false, false },
					new object[] { demand.Weight, demand.NumberLanes, demand.TimeRequirement, demand.MaximumSpeed,
						demand.CompetingSignalGroup, demand.UseFlowProfiles, demand.AdaptTimeRequirement });
				// The view's controls follow the undone model: the weight box shows 1 again.
				Assert.Equal(1m, TestFrame.Field<NumericUpDown>(view, "numWeight_").Value);
			}
		}

		[Fact]
		public void ADemandIsDeactivatedAndActivatedUndoably()
		{
			using (TestFrame frame = FrameWithDetectors(0))
			{
				EpicsPedDemand demand = AddDemand<EpicsPedDemand>(frame, "Add pedestrian demand");
				EpicsPedDemandView view = frame.Open<EpicsPedDemandView>(demand.Id);
				TestFrame.Invoke(TestFrame.Field<CheckBox>(view, "chkActive_"), "OnClick", EventArgs.Empty);
				Assert.False(demand.IsActive);
				// The demand's tree node shows the inactive state as well.
				Assert.False(((ActivationDescriptorNode)frame.FindNode<EpicsPedDemandView>(demand.Id)).IsActive);

				frame.Undo();
				Assert.True(demand.IsActive);
				Assert.True(TestFrame.Field<CheckBox>(view, "chkActive_").Checked);
				Assert.True(((ActivationDescriptorNode)frame.FindNode<EpicsPedDemandView>(demand.Id)).IsActive);
			}
		}

		[Fact]
		public void RemovingADetectorTakesItOutOfTheDemandsUndoably()
		{
			using (TestFrame frame = FrameWithDetectors(2))
			{
				EpicsITDemand itDemand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				EpicsPedDemand pedDemand = AddDemand<EpicsPedDemand>(frame, "Add pedestrian demand");
				// Both demands use detector 2.
				TestFrame.Choose(TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(itDemand.Id), "dataITDetectionPoints_"), 0, 3, 2);
				TestFrame.Choose(TestFrame.Field<DataGridView>(frame.Open<EpicsPedDemandView>(pedDemand.Id), "dataPedestrianDetectors_"), 0, 3, 2);

				DataGridView detectors = TestFrame.Field<DataGridView>(frame.Open<DetectorsView>(), "dataDetectors_");
				// Row 1 of the detector grid is detector 2.
				detectors.CurrentCell = detectors.Rows[1].Cells[1];
				frame.ToolbarButton("Delete").PerformClick();
				// Deleting the detector also takes it out of each demand that used it; the
				// reopened grid shows 0 for the emptied cell.
				Assert.Empty(Point(itDemand, 1000).CountingDetectors);
				Assert.Empty(pedDemand.PedestrianDetectors);
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<EpicsITDemandView>(itDemand.Id), "dataITDetectionPoints_");
				Assert.Equal(0, grid.Rows[0].Cells[3].Value);

				// One undo restores the detector in both demands, and the grid that is open shows
				// it again.
				frame.Undo();
				Assert.Equal(new[] { 2 }, Point(itDemand, 1000).CountingDetectors.ToArray());
				Assert.Equal(new[] { 2 }, pedDemand.PedestrianDetectors.ToArray());
				Assert.Equal(2, grid.Rows[0].Cells[3].Value);
			}
		}

		private static TestFrame FrameWithDetectors(int count)
		{
			// Signal group 1 is added first, which AddDemand relies on; then the given number of
			// detectors.
			TestFrame frame = new TestFrame(PackageType.Epics);
			frame.Open<SignalGroupsView>();
			frame.ToolbarButton("Add").PerformClick();
			frame.Open<DetectorsView>();
			for (int i = 0; i < count; i++)
			{
				frame.ToolbarButton("Add").PerformClick();
			}
			return frame;
		}

		private static T AddDemand<T>(TestFrame frame, string button) where T : EpicsBaseDemand
		{
			// Demands are added from the edit view of signal group 1.
			frame.Open<EditSignalGroupView>(1);
			frame.ToolbarButton(button).PerformClick();
			// Lets the add be handled before the group's demands are searched.
			Application.DoEvents();
			// The first demand of type T is returned; if there is none, a KeyNotFoundException
			// names the type.
			foreach (EpicsBaseDemand demand in frame.SignalControl.GetSignalGroup(1).EpicsDemands)
			{
				if (demand is T)
				{
					return (T)demand;
				}
			}
			throw new KeyNotFoundException(typeof(T).Name);
		}

		private static EpicsITDetectionPoint Point(EpicsITDemand demand, int travelTime)
		{
			// Travel time is in milliseconds; the cast throws if the point is not an individual
			// traffic point.
			return (EpicsITDetectionPoint)demand.GetEpicsDetectionPoint(travelTime);
		}

		private static int[] TravelTimes(EpicsDemand demand)
		{
			List<int> travelTimes = new List<int>();
			foreach (EpicsDetectionPoint point in demand.EpicsDetectionPoints)
			{
				travelTimes.Add(point.TravelTime);
			}
			return travelTimes.ToArray();
		}

		private static ToolStripSplitButton Split(TestFrame frame, string text)
		{
			// The cast throws if the toolbar item with this text is not a split button.
			return (ToolStripSplitButton)frame.ToolbarButton(text);
		}

		[Fact]
		public void PTDemandGetsTwoDetectionPointsOverCallingPointPairsAndLosesARemovedPairUndoably()
		{
			using (TestFrame frame = FrameWithDetectors(0))
			{
				// Two calling points and two calling point pairs, ids 1 and 2, for the detection
				// points to choose from.
				frame.Open<CallingPointsView>();
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Add").PerformClick();
				frame.Open<CallingPointPairsView>();
				frame.ToolbarButton("Add").PerformClick();
				frame.ToolbarButton("Add").PerformClick();
				EpicsPTDemand demand = AddDemand<EpicsPTDemand>(frame, "Add public transport demand");
				DataGridView grid = TestFrame.Field<DataGridView>(frame.Open<EpicsPTDemandView>(demand.Id), "dataPTDetectionPoints_");
				// A public transport demand also starts with one detection point; Add gives it a
				// second.
				frame.ToolbarButton("Add").PerformClick();
				TestFrame.Choose(grid, 0, 3, 1);
				TestFrame.Choose(grid, 1, 3, 2);
				// The first point fails this rule, so its row shows the error and the node turns
				// red.
				Assert.Contains("Slow travel time must be >= the travel time.", grid.Rows[0].ErrorText);
				Assert.Equal(Color.Red, frame.FindNode<EpicsPTDemandView>(demand.Id).ForeColor);

				// a new travel time brings its default travel times
				TestFrame.EditCell(grid, 0, 1, "12", 3);
				// Each string is travel time, pair, fastest, slow and slowest travel time; the
				// retimed point now comes after the 2000 ms one.
				Assert.Equal(new[] { "2000: 2 1000 3000 4000", "12000: 1 11000 16000 17000" }, PTPoints(demand));
				Assert.NotEqual(Color.Red, frame.FindNode<EpicsPTDemandView>(demand.Id).ForeColor);

				DataGridView pairs = TestFrame.Field<DataGridView>(frame.Open<CallingPointPairsView>(), "dataCallingPointPairs_");
				pairs.CurrentCell = pairs.Rows[0].Cells[1];
				// Deleting pair 1, in row 0, clears it from the point that used it, leaving 0.
				frame.ToolbarButton("Delete").PerformClick();
				grid = TestFrame.Field<DataGridView>(frame.Open<EpicsPTDemandView>(demand.Id), "dataPTDetectionPoints_");
				Assert.Equal("12000: 0 11000 16000 17000", PTPoints(demand)[1]);
				// The 12000 ms point is now row 1 of the grid.
				Assert.Contains("must have a calling-point pair", grid.Rows[1].ErrorText);
				Assert.Equal(Color.Red, frame.FindNode<EpicsPTDemandView>(demand.Id).ForeColor);

				// Undo gives the point its pair back, and the open grid shows it again.
				frame.Undo();
				Assert.Equal("12000: 1 11000 16000 17000", PTPoints(demand)[1]);
				Assert.Equal(1, grid.Rows[1].Cells[3].Value);
			}
		}

		private static string[] PTPoints(EpicsPTDemand demand)
		{
			List<string> points = new List<string>();
			foreach (EpicsPTDetectionPoint point in demand.EpicsDetectionPoints)
			{
				// All times are milliseconds; a removed calling point pair shows as 0.
				points.Add(string.Format("{0}: {1} {2} {3} {4}", point.TravelTime, point.CallingPointPair, point.FastestTravelTime, point.SlowTravelTime, point.SlowestTravelTime));
			}
			return points.ToArray();
		}
	}
}
