using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Base of the views of the EPICS demands of a signal group (<see cref="EpicsITDemandView"/>,
	/// <see cref="EpicsPedDemandView"/>): finds the demand of the id the view is entered with, and holds the
	/// controls the views share. Its layout: the grids of the derived view in the first row of
	/// <see cref="tableLayoutPanel1"/> (columns 0, 2 and 4), the parameters of the demand below them.
	/// The parameters of a vehicle demand (<see cref="EpicsDemand"/>: time requirement, maximum speed, help and
	/// competing signal group) and the activation of the demand are edited here.
	/// </summary>
	public abstract class EpicsDemandView : CommonView
	{
		#region Controls

		/// <summary>The layout of the view: grids in the first row, parameters in the second.</summary>
		protected TableLayoutPanel tableLayoutPanel1;
		/// <summary>The tool tips of the view.</summary>
		protected ToolTip toolTip_;
		/// <summary>Label of the weight.</summary>
		protected Label lblWeight_;
		/// <summary>The weight of the demand.</summary>
		protected NumericUpDown numWeight_;
		/// <summary>Label of the number of lanes.</summary>
		protected Label lblNumberLanes_;
		/// <summary>The number of lanes of the demand.</summary>
		protected NumericUpDown numNumberLanes_;
		/// <summary>Label of the time requirement.</summary>
		protected Label lblTimeRequirement_;
		/// <summary>The time requirement of the demand [s].</summary>
		protected NumericUpDown numTimeRequirement_;
		/// <summary>Label of the maximum speed.</summary>
		protected Label lblMaximumSpeed_;
		/// <summary>The maximum speed of the demand [km/h].</summary>
		protected NumericUpDown numMaximumSpeed_;
		/// <summary>Label of the help signal group.</summary>
		protected Label lblHelpSignalGroup_;
		/// <summary>The help signal group of the demand.</summary>
		protected ComboBox cmbHelpSignalGroup_;
		/// <summary>Label of the competing signal group.</summary>
		protected Label lblCompetingSignalGroup_;
		/// <summary>The competing signal group of the demand.</summary>
		protected ComboBox cmbCompetingSignalGroup_;
		/// <summary>Whether EPICS uses cyclical flow profiles.</summary>
		protected CheckBox chkUseFlowProfiles_;
		/// <summary>Whether EPICS adapts the time requirement.</summary>
		protected CheckBox chkAdaptTimeRequirement_;
		/// <summary>Whether EPICS respects the demand.</summary>
		protected CheckBox chkActive_;

		private TableLayoutPanel tableLayoutPanel2;
		private IContainer components;

		#endregion

		private EpicsBaseDemand currentEpicsBaseDemand_;
		private SignalGroup currentSignalGroup_;
		private bool isFilling_;

		/// <summary>
		/// Creates the view with the shared controls.
		/// </summary>
		protected EpicsDemandView()
		{
			InitializeComponent();
		}

		#region Properties

		/// <summary>
		/// Gets the demand shown (null if the view was entered with the id of no demand).
		/// </summary>
		protected EpicsBaseDemand CurrentEpicsBaseDemand
		{
			get { return currentEpicsBaseDemand_; }
		}

		#endregion

		#region Methods called by the main form

		/// <summary>
		/// Finds the demand of the given id among the demands of the signal groups and shows its shared parameters.
		/// </summary>
		/// <param name="id">The id of the demand.</param>
		public override void EnterView(int id)
		{
			base.EnterView(id);

			currentEpicsBaseDemand_ = null;
			currentSignalGroup_ = null;
			foreach (SignalGroup signalGroup in SignalControl.SignalGroups)
			{
				EpicsBaseDemand epicsBaseDemand = signalGroup.GetEpicsDemand(id);
				if (epicsBaseDemand != null)
				{
					currentEpicsBaseDemand_ = epicsBaseDemand;
					currentSignalGroup_ = signalGroup;
					break;
				}
			}

			if (currentEpicsBaseDemand_ == null)
			{
				return;
			}

			isFilling_ = true;

			chkActive_.Checked = currentEpicsBaseDemand_.IsActive;

			EpicsDemand epicsDemand = currentEpicsBaseDemand_ as EpicsDemand;
			if (epicsDemand != null)
			{
				numTimeRequirement_.Value = Math.Max(numTimeRequirement_.Minimum, Math.Min(numTimeRequirement_.Maximum,
					(decimal)epicsDemand.TimeRequirement / Configuration.MillisecondsPerSecond));
				numMaximumSpeed_.Value = Math.Max(numMaximumSpeed_.Minimum, Math.Min(numMaximumSpeed_.Maximum, epicsDemand.MaximumSpeed));
				FillSignalGroupComboBox(cmbHelpSignalGroup_, epicsDemand.HelpSignalGroup);
				FillSignalGroupComboBox(cmbCompetingSignalGroup_, epicsDemand.CompetingSignalGroup);
			}

			isFilling_ = false;
		}

		/// <inheritdoc />
		public override void TranslateView()
		{
			base.TranslateView();

			lblWeight_.Text = DoBalanceTranslation("Weight") + ":";
			lblNumberLanes_.Text = DoBalanceTranslation("Number of lanes") + ":";
			lblTimeRequirement_.Text = DoBalanceTranslation("Time requirement") + " [s]:";
			lblMaximumSpeed_.Text = DoBalanceTranslation("Maximum speed") + " [km/h]:";
			lblHelpSignalGroup_.Text = DoBalanceTranslation("Help signal group") + ":";
			lblCompetingSignalGroup_.Text = DoBalanceTranslation("Competing signal group") + ":";
			chkUseFlowProfiles_.Text = DoBalanceTranslation("Use cyclical flow profiles");
			chkAdaptTimeRequirement_.Text = DoBalanceTranslation("Adapt time requirement");
			chkActive_.Text = DoBalanceTranslation("Active");
		}

		#endregion

		#region Helpers for the derived views

		/// <summary>
		/// Checks the validity of the demand shown and tells the main form.
		/// </summary>
		protected abstract void SetValidityOfDemand();

		/// <summary>
		/// Tells whether a detector list of a grid differs from the stored one (the order does not count).
		/// </summary>
		/// <param name="newDetectors">The detectors in the grid.</param>
		/// <param name="storedDetectors">The detectors of the demand.</param>
		/// <returns>True if the detectors differ.</returns>
		protected bool DetectorsChanged(List<int> newDetectors, List<int> storedDetectors)
		{
			if (newDetectors.Count != storedDetectors.Count)
			{
				return true;
			}

			foreach (int detector in newDetectors)
			{
				if (!storedDetectors.Contains(detector))
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Hides the id column of an objects grid.
		/// </summary>
		/// <param name="dataGridView">The grid.</param>
		protected void HideIdColumn(DataGridView dataGridView)
		{
			dataGridView.Columns[1].Visible = false;
		}

		/// <summary>
		/// Hides the name column of an objects grid.
		/// </summary>
		/// <param name="dataGridView">The grid.</param>
		protected void HideNameColumn(DataGridView dataGridView)
		{
			dataGridView.Columns[2].Visible = false;
		}

		#endregion

		#region Detection points

		/// <summary>
		/// Gives a new detection point the smallest unused travel time of whole seconds [ms].
		/// </summary>
		protected void dataDetectionPoints_CreatingOrCopyingObject(object sender, GetIdEventArgs e)
		{
			EpicsDemand epicsDemand = (EpicsDemand)CurrentEpicsBaseDemand;
			int travelTime = Configuration.MillisecondsPerSecond;
			while (epicsDemand.GetEpicsDetectionPoint(travelTime) != null)
			{
				travelTime += Configuration.MillisecondsPerSecond;
			}
			e.Id = travelTime;
		}

		/// <summary>
		/// Adds a detection point with the given travel time [ms] to the demand.
		/// </summary>
		protected void dataDetectionPoints_CreatingObject(object sender, CreateObjectEventArgs<EpicsDetectionPoint> e, int travelTime)
		{
			EpicsDemand epicsDemand = (EpicsDemand)CurrentEpicsBaseDemand;
			AddEpicsDetectionPointCommand command = new AddEpicsDetectionPointCommand(epicsDemand, travelTime);
			CommandProcessor.AddCommand(this, command);
			e.Object = epicsDemand.GetEpicsDetectionPoint(travelTime);
		}

		/// <summary>
		/// Copies a detection point to the new travel time [ms] (<see cref="ObjectIndexEventArgs.Id"/>).
		/// </summary>
		protected void dataDetectionPoints_ObjectCopied(object sender, CopyObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			EpicsDemand epicsDemand = (EpicsDemand)CurrentEpicsBaseDemand;
			CopyEpicsDetectionPointCommand command = new CopyEpicsDetectionPointCommand(epicsDemand, e.Id, e.OriginalObject.Id);
			CommandProcessor.AddCommand(this, command);
			e.CopiedObject = epicsDemand.GetEpicsDetectionPoint(e.Id);
		}

		/// <summary>
		/// Removes a detection point from the demand.
		/// </summary>
		protected void dataDetectionPoints_ObjectRemoved(object sender, ObjectRowEventArgs<EpicsDetectionPoint> e)
		{
			EpicsDemand epicsDemand = (EpicsDemand)CurrentEpicsBaseDemand;
			RemoveEpicsDetectionPointCommand command = new RemoveEpicsDetectionPointCommand(epicsDemand, e.Object.Id);
			CommandProcessor.AddCommand(this, command);
		}

		/// <summary>
		/// Refuses a travel time (shown in [s]) that another detection point of the demand has.
		/// </summary>
		protected void dataDetectionPoints_ValidatingObjectId(object sender, ObjectIdValidatingEventArgs<EpicsDetectionPoint> e)
		{
			EpicsDemand epicsDemand = (EpicsDemand)CurrentEpicsBaseDemand;
			e.Cancel = ObjectIdForbidden(e.Object, epicsDemand.GetEpicsDetectionPoint(e.Id * Configuration.MillisecondsPerSecond));
		}

		#endregion

		#region Events

		private void FillSignalGroupComboBox(ComboBox comboBox, int selectedSignalGroup)
		{
			comboBox.Items.Clear();
			comboBox.Items.Add(new DescriptorItem<int>(" - ", 0));
			foreach (SignalGroup signalGroup in SignalControl.SignalGroups)
			{
				if ((signalGroup != currentSignalGroup_) || (signalGroup.Id == selectedSignalGroup))
				{
					comboBox.Items.Add(new DescriptorItem<int>(signalGroup.ToString(), signalGroup.Id));
				}
			}

			int index = comboBox.Items.IndexOf(new DescriptorItem<int>(null, selectedSignalGroup));
			if (index < 0)
			{
				// a signal group that no longer exists stays visible (the validation finds it)
				index = comboBox.Items.Add(new DescriptorItem<int>(selectedSignalGroup.ToString(), selectedSignalGroup));
			}
			comboBox.SelectedIndex = index;
		}

		private void chkActive_Click(object sender, EventArgs e)
		{
			ActivateOrDeactivateEpicsDemandCommand command = new ActivateOrDeactivateEpicsDemandCommand(CurrentEpicsBaseDemand);
			CommandProcessor.AddCommand(this, command);
			OnItemChanged(new ItemEventArgs(CurrentEpicsBaseDemand));
		}

		private void numTimeRequirement_Changed(object sender, EventArgs e)
		{
			EpicsDemand epicsDemand = CurrentEpicsBaseDemand as EpicsDemand;
			int value = (int)(numTimeRequirement_.Value * Configuration.MillisecondsPerSecond);

			if (isFilling_ || (epicsDemand == null) || (value == epicsDemand.TimeRequirement))
			{
				return;
			}

			ChangeTimeRequirementCommand command = new ChangeTimeRequirementCommand(epicsDemand, value);
			CommandProcessor.AddCommand(this, command);
		}

		private void numMaximumSpeed_Changed(object sender, EventArgs e)
		{
			EpicsDemand epicsDemand = CurrentEpicsBaseDemand as EpicsDemand;
			int value = (int)numMaximumSpeed_.Value;

			if (isFilling_ || (epicsDemand == null) || (value == epicsDemand.MaximumSpeed))
			{
				return;
			}

			ChangeMaximumSpeedCommand command = new ChangeMaximumSpeedCommand(epicsDemand, value);
			CommandProcessor.AddCommand(this, command);
		}

		private void cmbHelpSignalGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			EpicsDemand epicsDemand = CurrentEpicsBaseDemand as EpicsDemand;
			DescriptorItem<int> item = cmbHelpSignalGroup_.SelectedItem as DescriptorItem<int>;

			if (isFilling_ || (epicsDemand == null) || (item == null) || (item.Id == epicsDemand.HelpSignalGroup))
			{
				return;
			}

			ChangeHelpSignalGroupCommand command = new ChangeHelpSignalGroupCommand(epicsDemand, item.Id);
			CommandProcessor.AddCommand(this, command);
			SetValidityOfDemand();
		}

		private void cmbCompetingSignalGroup_SelectedIndexChanged(object sender, EventArgs e)
		{
			EpicsDemand epicsDemand = CurrentEpicsBaseDemand as EpicsDemand;
			DescriptorItem<int> item = cmbCompetingSignalGroup_.SelectedItem as DescriptorItem<int>;

			if (isFilling_ || (epicsDemand == null) || (item == null) || (item.Id == epicsDemand.CompetingSignalGroup))
			{
				return;
			}

			ChangeCompetingSignalGroupCommand command = new ChangeCompetingSignalGroupCommand(epicsDemand, item.Id);
			CommandProcessor.AddCommand(this, command);
			SetValidityOfDemand();
		}

		#endregion

		/// <summary>
		/// Releases the resources of the view.
		/// </summary>
		/// <param name="disposing">True if managed resources are released.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}

		private static Label CreateLabel(string name)
		{
			Label label = new Label();
			label.Anchor = AnchorStyles.Left;
			label.AutoSize = true;
			label.Name = name;
			return label;
		}

		private static NumericUpDown CreateNumericUpDown(string name, decimal minimum, decimal maximum)
		{
			NumericUpDown numericUpDown = new NumericUpDown();
			numericUpDown.Anchor = AnchorStyles.Left;
			numericUpDown.Minimum = minimum;
			numericUpDown.Maximum = maximum;
			numericUpDown.Name = name;
			numericUpDown.Size = new Size(80, 20);
			return numericUpDown;
		}

		private static ComboBox CreateComboBox(string name)
		{
			ComboBox comboBox = new ComboBox();
			comboBox.Anchor = AnchorStyles.Left;
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			comboBox.Name = name;
			comboBox.Size = new Size(160, 21);
			return comboBox;
		}

		private static CheckBox CreateCheckBox(string name)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Anchor = AnchorStyles.Left;
			checkBox.AutoSize = true;
			checkBox.Name = name;
			return checkBox;
		}

		private void InitializeComponent()
		{
			components = new Container();
			toolTip_ = new ToolTip(components);
			tableLayoutPanel1 = new TableLayoutPanel();
			tableLayoutPanel2 = new TableLayoutPanel();
			lblWeight_ = CreateLabel("lblWeight_");
			numWeight_ = CreateNumericUpDown("numWeight_", 1, 100);
			lblNumberLanes_ = CreateLabel("lblNumberLanes_");
			numNumberLanes_ = CreateNumericUpDown("numNumberLanes_", 0, 100);
			lblTimeRequirement_ = CreateLabel("lblTimeRequirement_");
			numTimeRequirement_ = CreateNumericUpDown("numTimeRequirement_", 0.1m, 60);
			lblMaximumSpeed_ = CreateLabel("lblMaximumSpeed_");
			numMaximumSpeed_ = CreateNumericUpDown("numMaximumSpeed_", 1, 200);
			lblHelpSignalGroup_ = CreateLabel("lblHelpSignalGroup_");
			cmbHelpSignalGroup_ = CreateComboBox("cmbHelpSignalGroup_");
			lblCompetingSignalGroup_ = CreateLabel("lblCompetingSignalGroup_");
			cmbCompetingSignalGroup_ = CreateComboBox("cmbCompetingSignalGroup_");
			chkUseFlowProfiles_ = CreateCheckBox("chkUseFlowProfiles_");
			chkAdaptTimeRequirement_ = CreateCheckBox("chkAdaptTimeRequirement_");
			chkActive_ = CreateCheckBox("chkActive_");
			tableLayoutPanel1.SuspendLayout();
			tableLayoutPanel2.SuspendLayout();
			SuspendLayout();
			// 
			// numTimeRequirement_
			// 
			numTimeRequirement_.DecimalPlaces = 1;
			numTimeRequirement_.Increment = 0.1m;
			numTimeRequirement_.ValueChanged += numTimeRequirement_Changed;
			// 
			// numMaximumSpeed_
			// 
			numMaximumSpeed_.ValueChanged += numMaximumSpeed_Changed;
			// 
			// cmbHelpSignalGroup_, cmbCompetingSignalGroup_
			// 
			cmbHelpSignalGroup_.SelectedIndexChanged += cmbHelpSignalGroup_SelectedIndexChanged;
			cmbCompetingSignalGroup_.SelectedIndexChanged += cmbCompetingSignalGroup_SelectedIndexChanged;
			// 
			// chkActive_
			// 
			chkActive_.Click += chkActive_Click;
			// 
			// tableLayoutPanel2: the parameters of the demand
			// 
			tableLayoutPanel2.AutoSize = true;
			tableLayoutPanel2.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			tableLayoutPanel2.ColumnCount = 4;
			for (int i = 0; i < 4; i++)
			{
				tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			}
			tableLayoutPanel2.RowCount = 5;
			for (int i = 0; i < 5; i++)
			{
				tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			}
			tableLayoutPanel2.Controls.Add(lblWeight_, 0, 0);
			tableLayoutPanel2.Controls.Add(numWeight_, 1, 0);
			tableLayoutPanel2.Controls.Add(lblNumberLanes_, 2, 0);
			tableLayoutPanel2.Controls.Add(numNumberLanes_, 3, 0);
			tableLayoutPanel2.Controls.Add(lblTimeRequirement_, 0, 1);
			tableLayoutPanel2.Controls.Add(numTimeRequirement_, 1, 1);
			tableLayoutPanel2.Controls.Add(lblMaximumSpeed_, 2, 1);
			tableLayoutPanel2.Controls.Add(numMaximumSpeed_, 3, 1);
			tableLayoutPanel2.Controls.Add(lblHelpSignalGroup_, 0, 2);
			tableLayoutPanel2.Controls.Add(cmbHelpSignalGroup_, 1, 2);
			tableLayoutPanel2.Controls.Add(lblCompetingSignalGroup_, 2, 2);
			tableLayoutPanel2.Controls.Add(cmbCompetingSignalGroup_, 3, 2);
			tableLayoutPanel2.Controls.Add(chkUseFlowProfiles_, 0, 3);
			tableLayoutPanel2.SetColumnSpan(chkUseFlowProfiles_, 2);
			tableLayoutPanel2.Controls.Add(chkAdaptTimeRequirement_, 2, 3);
			tableLayoutPanel2.SetColumnSpan(chkAdaptTimeRequirement_, 2);
			tableLayoutPanel2.Controls.Add(chkActive_, 0, 4);
			tableLayoutPanel2.SetColumnSpan(chkActive_, 2);
			tableLayoutPanel2.Name = "tableLayoutPanel2";
			tableLayoutPanel2.TabIndex = 5;
			// 
			// tableLayoutPanel1: grids in columns 0, 2 and 4 of the first row, the parameters below
			// 
			tableLayoutPanel1.Dock = DockStyle.Fill;
			tableLayoutPanel1.ColumnCount = 5;
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 40f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 6f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 6f));
			tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 30f));
			tableLayoutPanel1.RowCount = 2;
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
			tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 0, 1);
			tableLayoutPanel1.SetColumnSpan(tableLayoutPanel2, 5);
			tableLayoutPanel1.Location = new Point(0, 0);
			tableLayoutPanel1.Name = "tableLayoutPanel1";
			tableLayoutPanel1.TabIndex = 0;
			// 
			// EpicsDemandView
			// 
			AutoScaleDimensions = new SizeF(6f, 13f);
			Name = "EpicsDemandView";
			Size = new Size(652, 545);
			tableLayoutPanel2.ResumeLayout(false);
			tableLayoutPanel2.PerformLayout();
			tableLayoutPanel1.ResumeLayout(false);
			tableLayoutPanel1.PerformLayout();
			ResumeLayout(false);
		}
	}
}
