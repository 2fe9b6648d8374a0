using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace DRAVOLIA.Vision.Vissig.Tests
{
	/// <summary>
	/// Issue 10: the EPICS demand views (individual traffic, pedestrians) from MainForm's tree.
	/// </summary>
	public class EpicsDemandsTests
	{
		[Fact]
		public void ITDemandGetsTwoDetectionPointsOverDetectorsOfTheDetectorsView()
		{
			using (TestFrame frame = FrameWithDetectors(3))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				EpicsITDemandView view = frame.Open<EpicsITDemandView>(demand.Id);
				DataGridView grid = Field<DataGridView>(view, "dataITDetectionPoints_");
				Assert.Equal(1, grid.Rows.Count);

				Split(frame, "Add").DropDownItems[0].PerformClick();
				Assert.Equal(new[] { 1000, 2000 }, TravelTimes(demand));

				ChooseDetector(grid, 0, 3, 1);
				ChooseDetector(grid, 1, 3, 3);
				Assert.Equal(new[] { 1 }, Point(demand, 1000).CountingDetectors.ToArray());
				Assert.Equal(new[] { 3 }, Point(demand, 2000).CountingDetectors.ToArray());
				Assert.NotEqual(Color.Red, frame.FindNode<EpicsITDemandView>(demand.Id).ForeColor);

				frame.Undo();
				Assert.Empty(Point(demand, 2000).CountingDetectors);
			}
		}

		[Fact]
		public void ADetectionPointWithoutCountingDetectorIsFlaggedInvalid()
		{
			using (TestFrame frame = FrameWithDetectors(1))
			{
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				DataGridView grid = Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				ChooseDetector(grid, 0, 3, 1);
				Assert.NotEqual(Color.Red, frame.FindNode<EpicsITDemandView>(demand.Id).ForeColor);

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
				DataGridView grid = Field<DataGridView>(view, "dataPedestrianDetectors_");
				ChooseDetector(grid, 0, 3, 2);
				Button(frame, "Add").PerformClick();
				ChooseDetector(grid, 1, 3, 1);
				Assert.Equal(new[] { 2, 1 }, demand.PedestrianDetectors.ToArray());

				grid.CurrentCell = grid.Rows[0].Cells[3];
				Button(frame, "Delete").PerformClick();
				Assert.Equal(new[] { 1 }, demand.PedestrianDetectors.ToArray());
				Assert.Equal(1, grid.Rows.Count);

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
				DataGridView grid = Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				grid.ContextMenuStrip.Items["userAddCountingColumn"].PerformClick();
				Assert.Equal(5, grid.Columns.Count);
				ChooseDetector(grid, 0, 3, 2);
				ChooseDetector(grid, 0, 4, 1);
				Assert.Equal(new[] { 2, 1 }, Point(demand, 1000).CountingDetectors.ToArray());

				frame.Open<DetectorsView>();
				grid = Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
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
				DataGridView occupancy = Field<DataGridView>(view, "dataOccupancyDetectors_");
				DataGridView subtraction = Field<DataGridView>(view, "dataSubtractionDetectors_");
				Split(frame, "Add").DropDownItems[1].PerformClick();
				ChooseDetector(occupancy, 0, 3, 2);
				Split(frame, "Add").DropDownItems[2].PerformClick();
				ChooseDetector(subtraction, 0, 3, 3);
				Assert.Equal(new[] { 2 }, demand.OccupancyDetectors.ToArray());
				Assert.Equal(new[] { 3 }, demand.SubtractionDetectors.ToArray());

				occupancy.CurrentCell = occupancy.Rows[0].Cells[3];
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
				DataGridView grid = Field<DataGridView>(frame.Open<EpicsITDemandView>(demand.Id), "dataITDetectionPoints_");
				Split(frame, "Add").DropDownItems[0].PerformClick();

				EditCell(grid, 1, 1, "1", 3);
				Assert.Equal("The id should be unique.", grid.Rows[1].ErrorText);
				grid.CancelEdit();
				grid.EndEdit();
				EditCell(grid, 1, 1, "7", 3);
				Assert.Equal(new[] { 1000, 7000 }, TravelTimes(demand));

				frame.Undo();
				Assert.Equal(new[] { 1000, 2000 }, TravelTimes(demand));
			}
		}

		[Fact]
		public void ITDemandParametersChangeUndoably()
		{
			using (TestFrame frame = FrameWithDetectors(0))
			{
				frame.Open<SignalGroupsView>();
				Button(frame, "Add").PerformClick();
				EpicsITDemand demand = AddDemand<EpicsITDemand>(frame, "Add individual traffic demand");
				EpicsITDemandView view = frame.Open<EpicsITDemandView>(demand.Id);
				Field<NumericUpDown>(view, "numWeight_").Value = 3;
				Field<NumericUpDown>(view, "numNumberLanes_").Value = 2;
				Field<NumericUpDown>(view, "numTimeRequirement_").Value = 2.5m;
				Field<NumericUpDown>(view, "numMaximumSpeed_").Value = 70;
				ComboBox competing = Field<ComboBox>(view, "cmbCompetingSignalGroup_");
				Assert.Equal(2, competing.Items.Count);
				competing.SelectedIndex = 1;
				Raise(Field<CheckBox>(view, "chkUseFlowProfiles_"), "OnClick");
				Raise(Field<CheckBox>(view, "chkAdaptTimeRequirement_"), "OnClick");

				Assert.Equal(new object[] { 3, 2, 2500, 70, 2, true, true },
					new object[] { demand.Weight, demand.NumberLanes, demand.TimeRequirement, demand.MaximumSpeed,
						demand.CompetingSignalGroup, demand.UseFlowProfiles, demand.AdaptTimeRequirement });
				for (int i = 0; i < 7; i++)
				{
					frame.Undo();
				}
				Assert.Equal(new object[] { 1, 1, 2000, 50, 0, false, false },
					new object[] { demand.Weight, demand.NumberLanes, demand.TimeRequirement, demand.MaximumSpeed,
						demand.CompetingSignalGroup, demand.UseFlowProfiles, demand.AdaptTimeRequirement });
				Assert.Equal(1m, Field<NumericUpDown>(view, "numWeight_").Value);
			}
		}

		[Fact]
		public void ADemandIsDeactivatedAndActivatedUndoably()
		{
			using (TestFrame frame = FrameWithDetectors(0))
			{
				EpicsPedDemand demand = AddDemand<EpicsPedDemand>(frame, "Add pedestrian demand");
				EpicsPedDemandView view = frame.Open<EpicsPedDemandView>(demand.Id);
				Raise(Field<CheckBox>(view, "chkActive_"), "OnClick");
				Assert.False(demand.IsActive);
				Assert.False(((ActivationDescriptorNode)frame.FindNode<EpicsPedDemandView>(demand.Id)).IsActive);

				frame.Undo();
				Assert.True(demand.IsActive);
				Assert.True(Field<CheckBox>(view, "chkActive_").Checked);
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
				ChooseDetector(Field<DataGridView>(frame.Open<EpicsITDemandView>(itDemand.Id), "dataITDetectionPoints_"), 0, 3, 2);
				ChooseDetector(Field<DataGridView>(frame.Open<EpicsPedDemandView>(pedDemand.Id), "dataPedestrianDetectors_"), 0, 3, 2);

				DataGridView detectors = Field<DataGridView>(frame.Open<DetectorsView>(), "dataDetectors_");
				detectors.CurrentCell = detectors.Rows[1].Cells[1];
				Button(frame, "Delete").PerformClick();
				Assert.Empty(Point(itDemand, 1000).CountingDetectors);
				Assert.Empty(pedDemand.PedestrianDetectors);
				DataGridView grid = Field<DataGridView>(frame.Open<EpicsITDemandView>(itDemand.Id), "dataITDetectionPoints_");
				Assert.Equal(0, grid.Rows[0].Cells[3].Value);

				frame.Undo();
				Assert.Equal(new[] { 2 }, Point(itDemand, 1000).CountingDetectors.ToArray());
				Assert.Equal(new[] { 2 }, pedDemand.PedestrianDetectors.ToArray());
				Assert.Equal(2, grid.Rows[0].Cells[3].Value);
			}
		}

		private static TestFrame FrameWithDetectors(int count)
		{
			TestFrame frame = new TestFrame(PackageType.Epics);
			frame.Open<SignalGroupsView>();
			Button(frame, "Add").PerformClick();
			frame.Open<DetectorsView>();
			for (int i = 0; i < count; i++)
			{
				Button(frame, "Add").PerformClick();
			}
			return frame;
		}

		private static T AddDemand<T>(TestFrame frame, string button) where T : EpicsBaseDemand
		{
			frame.Open<EditSignalGroupView>(1);
			Button(frame, button).PerformClick();
			Application.DoEvents();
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

		/// <summary>
		/// Picks a detector in a combo-box cell and leaves the cell, as a user does.
		/// </summary>
		private static void ChooseDetector(DataGridView grid, int row, int column, int detector)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			((ComboBox)grid.EditingControl).SelectedValue = detector;
			grid.NotifyCurrentCellDirty(true);
			grid.EndEdit();
			Application.DoEvents();
		}

		/// <summary>
		/// Types a text into a cell and leaves it for another cell, as a user does.
		/// </summary>
		private static void EditCell(DataGridView grid, int row, int column, string text, int nextColumn)
		{
			grid.CurrentCell = grid.Rows[row].Cells[column];
			grid.BeginEdit(true);
			grid.EditingControl.Text = text;
			grid.NotifyCurrentCellDirty(true);
			try
			{
				grid.CurrentCell = grid.Rows[row].Cells[nextColumn];
			}
			catch (InvalidOperationException)
			{
				// the cell refused the value
			}
			Application.DoEvents();
		}

		private static void Raise(Control control, string method)
		{
			MethodInfo info = null;
			for (Type type = control.GetType(); info == null; type = type.BaseType)
			{
				info = type.GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			}
			info.Invoke(control, new object[] { EventArgs.Empty });
			Application.DoEvents();
		}

		private static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (field != null)
				{
					return (T)field.GetValue(owner);
				}
			}
			throw new KeyNotFoundException(name);
		}

		private static ToolStripItem Button(TestFrame frame, string text)
		{
			foreach (Control control in frame.Form.Controls)
			{
				ToolStrip toolStrip = control as ToolStrip;
				if (toolStrip != null && !(toolStrip is MenuStrip))
				{
					foreach (ToolStripItem item in toolStrip.Items)
					{
						if (item.Text == text && item.Visible)
						{
							return item;
						}
					}
				}
			}
			throw new KeyNotFoundException("No toolbar button " + text);
		}

		private static ToolStripSplitButton Split(TestFrame frame, string text)
		{
			return (ToolStripSplitButton)Button(frame, text);
		}
	}
}
