using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// This view holds an intergreen matrix with user controlled settings
	/// </summary>
	[TypeRelatedView(typeof(IntergreenMatrix))]
	[RequiredPackage(PackageType.Simple | PackageType.Full | PackageType.Epics)]
	public class EditIntergreenMatrixView : CommonView
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public EditIntergreenMatrixView()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Initializes the view.
		/// </summary>
		/// <param name="signalControl"></param>
		/// <param name="configuration"></param>
		/// <param name="userConfiguration"></param>
		/// <param name="commandProcessor"></param>
		public override void Initialize(SignalControl signalControl, Configuration configuration, UserConfiguration userConfiguration,
			CommandProcessor commandProcessor)
		{
			base.Initialize(signalControl, configuration, userConfiguration, commandProcessor);
			// Header sizes are scaled through the user configuration rather than taken from the
			// designer values.
			dataIntergreenMatrix_.RowHeadersWidth = userConfiguration.GetScaledWidth(150);
			dataIntergreenMatrix_.ColumnHeadersHeight = userConfiguration.GetScaledHeight(25);
		}

		/// <summary>
		/// Prepares the view to be shown. The view is initialized with the id of the item
		/// that it should show. Of course the view has to store the Id in a private field
		/// to get access to it a later time, when it really has to show the item
		/// </summary>
		/// <param name="id">Id of the item to be viewed</param>
		public override void EnterView(int id)
		{
			base.EnterView(id);
			bool oldInitializingValue = isInitializing_;
			isInitializing_ = true;

			currentIntergreenMatrix_ = SignalControl.GetIntergreenMatrix(id);

			if (currentIntergreenMatrix_ == null)
			{
				// Intergreen matrix was deleted
				Enabled = false;
				// The flag is restored before the early return as well, so a caller that was
				// already initializing keeps its state.
				isInitializing_ = oldInitializingValue;
				return;
			}
			Enabled = true;

			// Get Configuration and load items to table
			var sortedSignalGroups = new List<SignalGroup>(SignalControl.SignalGroups);
			// Rows and columns both use this id-sorted list, so index i is the same signal group
			// on both axes and cell [i, i] is the diagonal.
			sortedSignalGroups.Sort(new SignalGroupsSortedById());
			dataIntergreenMatrix_.SignalGroups = sortedSignalGroups;
			dataIntergreenMatrix_.Configuration = Configuration;

			InitializeIntergreenMatrixDataGrid();
			FillIntergreenMatrixDataGrid();

			txtName_.Text = currentIntergreenMatrix_.Name;

			// done initializing
			isInitializing_ = oldInitializingValue;
		}

		/// <summary>
		/// This function gets called before the view gets deactivated
		/// </summary>
		public override void LeaveView(bool saveConfiguration)
		{
			base.LeaveView(saveConfiguration);
			bool oldInitializingValue = isInitializing_;
			// The flag is set before the name box is cleared, so txtName_Validated does not send a
			// rename with an empty name.
			isInitializing_ = true;

			txtName_.Text = string.Empty;
			dataIntergreenMatrix_.Reset();

			isInitializing_ = oldInitializingValue;

			// InitializeIntergreenMatrixDataGrid subscribes these handlers on every EnterView.
			// Removing them here keeps each handler attached once per visit.
			dataIntergreenMatrix_.CellValidating -= dataIntergreenMatrix_CellValidating;
			dataIntergreenMatrix_.CellValidated -= dataIntergreenMatrix_CellValidated;
			dataIntergreenMatrix_.KeyDown -= dataIntergreenMatrix_OnKeyDown;
		}

		/// <summary>
		/// translate the text of the controls in the edit area
		/// </summary>
		public override void TranslateView()
		{
			base.TranslateView();

			lblName_.Text = Translate("Name") + ":";
		}

		#region private

		/// <summary>
		/// Inintialize the edit intergreen matrix data grid
		/// </summary>
		private void InitializeIntergreenMatrixDataGrid()
		{
			dataIntergreenMatrix_.Initialize();

			// init and fill grid
			dataIntergreenMatrix_.CellValidating += dataIntergreenMatrix_CellValidating;
			dataIntergreenMatrix_.CellValidated += dataIntergreenMatrix_CellValidated;
			dataIntergreenMatrix_.KeyDown += dataIntergreenMatrix_OnKeyDown;
		}

		/// <summary>
		/// Validate the rows, the lines, indicating missing values with an error message
		/// </summary>
		/// <param name="rowIndex">The rowindex</param>
		private void ValidateRow(int rowIndex)
		{
			dataIntergreenMatrix_.Rows[rowIndex].ErrorText = null;
			foreach (DataGridViewCell cell in dataIntergreenMatrix_.Rows[rowIndex].Cells)
			{
				// A negative value marks an empty entry. A row is flagged when it leaves a pair
				// empty in this direction but the mirrored cell holds a time. Only the last such
				// column found ends up in the error text.
				if ((int)cell.Value < 0 && (int)dataIntergreenMatrix_.Rows[cell.ColumnIndex].Cells[rowIndex].Value >= 0)
				{
					dataIntergreenMatrix_.Rows[rowIndex].ErrorText =
						string.Format(Translate("At least an intergreen in column {0} is missing."), (cell.ColumnIndex + 1));
				}
			}
		}


		/// <summary>
		/// Handle the CellValidated event of the dataIntergreenMatrix_ control.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellEventArgs"/> instance containing the event data.</param>
		private void dataIntergreenMatrix_CellValidated(object sender, DataGridViewCellEventArgs e)
		{
			var newValue = (int)dataIntergreenMatrix_.CurrentCell.Value;
			var clearingId = dataIntergreenMatrix_.SignalGroups[e.RowIndex].Id;
			var enteringId = dataIntergreenMatrix_.SignalGroups[e.ColumnIndex].Id;
			// no change on diagonal
			if (clearingId == enteringId)
				return;

			IntergreenItem item = currentIntergreenMatrix_.GetItem(clearingId, enteringId);
			// No command is issued when the cell is still empty or the time is unchanged.
			if ((item == null && newValue < 0) || (item != null && item.Time == newValue))
				return;

			// Clearing one direction removes both directions, and the mirrored cell is also set to
			// the empty value.
			if (newValue < 0)
			{
				// remove - for both directions!
				using (var t = new Transaction(CommandProcessor,
					string.Format(Translate("Remove intergreen time in intergreen matrix {0}."), currentIntergreenMatrix_.Id)))
				{
					var command = new RemoveIntergreenItemCommand(SignalControl, currentIntergreenMatrix_.Id, clearingId, enteringId);
					CommandProcessor.AddCommand(this, command);
					var command2 = new RemoveIntergreenItemCommand(SignalControl, currentIntergreenMatrix_.Id, enteringId, clearingId);
					CommandProcessor.AddCommand(this, command2);

					t.Commit();
				}
				dataIntergreenMatrix_.Rows[e.ColumnIndex].Cells[e.RowIndex].Value = newValue;
			}
			else
			{
				// add - but if inverted direction is empty, set it as empty - to avoid falling out of a foolish 
				// intergreen mode (that basically is faster than the current phase change)
				using (var t = new Transaction(CommandProcessor,
					string.Format(Translate("Change intergreen time in intergreen matrix {0}."), currentIntergreenMatrix_.Id)))
				{
					// normal
					var command = new AddIntergreenItemCommand(SignalControl, currentIntergreenMatrix_.Id, clearingId, enteringId, newValue);
					CommandProcessor.AddCommand(this, command);
					// empty
					if (currentIntergreenMatrix_.GetItem(enteringId, clearingId) == null)
					{
						var command2 = new AddIntergreenItemCommand(SignalControl, currentIntergreenMatrix_.Id, enteringId, clearingId, 0);
						CommandProcessor.AddCommand(this, command2);
						dataIntergreenMatrix_.Rows[e.ColumnIndex].Cells[e.RowIndex].Value = 0;
					}

					t.Commit();
				}
			}
			// Both affected rows are validated again, because an edit at [r, c] changes the mirror
			// check for row c too.
			ValidateRow(e.RowIndex);
			ValidateRow(e.ColumnIndex);
			OnItemChanged(new ItemEventArgs(currentIntergreenMatrix_));
		}

		/// <summary>
		/// Handle the CellValidating event of the dataIntergreenMatrix_ control. Validates the input in the cell.
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.DataGridViewCellValidatingEventArgs"/> instance containing the event data.</param>
		private void dataIntergreenMatrix_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
		{
			var row = dataIntergreenMatrix_.Rows[e.RowIndex];
			float value;
			// -1 is the only negative value allowed and stands for empty. The upper limit keeps
			// the value scaled by 1000 within an int.
			if (!float.TryParse(e.FormattedValue.ToString(), out value) ||
				(value != -1 && value < 0) || (int.MaxValue <= (value * 1000)))
			{
				row.ErrorText = Translate("The value should be a valid number >= 0");
				e.Cancel = true;
			}
		}

		/// <summary>
		/// Fill the data grid with the existing intergreen matrix items
		/// </summary>
		private void FillIntergreenMatrixDataGrid()
		{
			foreach (IntergreenItem item in currentIntergreenMatrix_.Items)
			{
				SignalGroup clearingGroup = SignalControl.GetSignalGroup(item.ClearingSg);
				SignalGroup enteringGroup = SignalControl.GetSignalGroup(item.EnteringSg);
				// Items that refer to a signal group no longer in the control are not shown.
				if (clearingGroup != null && enteringGroup != null)
				{
					int clearingIndex = dataIntergreenMatrix_.SignalGroups.IndexOf(clearingGroup);
					int enteringIndex = dataIntergreenMatrix_.SignalGroups.IndexOf(enteringGroup);
					dataIntergreenMatrix_.Rows[clearingIndex].Cells[enteringIndex].Value = item.Time;
				}
			}
			for (var i = 0; i < dataIntergreenMatrix_.RowCount; i++)
			{
				// Diagonal cells pair a group with itself, so they cannot be edited.
				dataIntergreenMatrix_.Rows[i].Cells[i].ReadOnly = true;
				ValidateRow(i);
			}
		}

		/// <summary>
		/// Handle the short cut method - paste data from tabbed delimited data above
		/// </summary>
		/// <param name="sender">The source of the event.</param>
		/// <param name="e">The <see cref="System.Windows.Forms.KeyEventArgs"/> instance containing the event data.</param>
		private void dataIntergreenMatrix_OnKeyDown(object sender, KeyEventArgs e)
		{
			if (e.Control && e.KeyCode == Keys.V)
			{
				e.Handled = true;
				// The clipboard text is pasted from the upper-left selected cell, one line per row
				// and one tab-separated field per column. Fields past the last column and lines
				// past the last row are dropped.
				string txt = Clipboard.GetText();
				if (dataIntergreenMatrix_.SelectedCells != null && dataIntergreenMatrix_.SelectedCells.Count > 0 && txt != null)
				{
					using (var t = new Transaction(CommandProcessor,
				string.Format(Translate("Import intergreen data for intergreen matrix {0} from external source."), currentIntergreenMatrix_.Id)))
					{
						string[] cells = txt.TrimEnd('\r', '\n').Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
						// search for upper left corner:
						int row = int.MaxValue;
						int col = int.MaxValue;
						foreach (DataGridViewCell cell in dataIntergreenMatrix_.SelectedCells)
						{
							if (cell.RowIndex < row)
							{
								row = cell.RowIndex;
							}
							if (cell.ColumnIndex < col)
							{
								col = cell.ColumnIndex;
							}
						}
						foreach (string lineString in cells)
						{
							string[] colCells = lineString.Split(new char[] { '\t' });
							for (int i = 0; i < colCells.Length; i++)
							{
								int actCol = col + i;
								if (actCol == dataIntergreenMatrix_.ColumnCount)
								{
									break;
								}

								string valueStr = colCells[i].TrimStart(new char[] { ' ' }).TrimEnd(new char[] { ' ' });
								// try to set a diagonal cell? then exit
								if (actCol == row && valueStr != string.Empty)
								{
									// Any rejected field (a non-empty diagonal, an unparsable
									// number, an off-frequency value or a refused command) returns
									// before t.Commit() and before the grid is refilled. Unlike a
									// cell edit, a paste does not change the mirrored direction.
									return;
								}

								int value;
								if (valueStr != string.Empty)
								{
									double myValue;
									if (!double.TryParse(valueStr, out myValue))
									{
										return;
									}
									else
									{
										// For example, "2.5" becomes 2500, and the result must
										// already equal its value rounded by
										// Configuration.RoundToFrequency.
										value = (int)(myValue * 1000);
										if (value != Configuration.RoundToFrequency(value))
										{
											return;
										}
									}

								}
								else
								{
									// An empty field removes an existing entry.
									value = -1;
								}
								int clearRow = dataIntergreenMatrix_.SignalGroups[row].Id;
								int clearCol = dataIntergreenMatrix_.SignalGroups[actCol].Id;
								IntergreenItem item = currentIntergreenMatrix_.GetItem(clearRow, clearCol);
								if (value < 0) // remove if set
								{
									if (item != null)
									{
										var command = new RemoveIntergreenItemCommand(SignalControl, currentIntergreenMatrix_.Id, clearRow, clearCol);
										if (!CommandProcessor.AddCommand(this, command))
										{
											return;
										}
										dataIntergreenMatrix_.Rows[row].Cells[actCol].Value = -1;
									}
								}
								else if (item == null || item.Time != value) // add if has change
								{
									var command = new AddIntergreenItemCommand(SignalControl, currentIntergreenMatrix_.Id, clearRow, clearCol, value);
									if (!CommandProcessor.AddCommand(this, command))
									{
										return;
									}
								}
							}
							row++;
							if (row == dataIntergreenMatrix_.RowCount)
							{
								break;
							}
						}

						t.Commit();
						// The grid is refilled from the matrix so that it shows the committed
						// items.
						FillIntergreenMatrixDataGrid();
					}
				}
			}
		}


		/// <summary>
		/// Changes the edited values onto a reusable command and triggers its
		/// execution
		/// </summary>
		private void txtName_Validated(object sender, EventArgs e)
		{
			// Skipped while initializing, while no matrix is loaded, and when the name is
			// unchanged, so no empty command reaches the processor.
			if (isInitializing_ || currentIntergreenMatrix_ == null || txtName_.Text == currentIntergreenMatrix_.Name)
				return;

			var command = new ChangeIntergreenMatrixCommand(SignalControl, currentIntergreenMatrix_.Id, currentIntergreenMatrix_.Id, txtName_.Text);
			CommandProcessor.AddCommand(this, command);
			OnItemChanged(new ItemEventArgs(currentIntergreenMatrix_));
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.txtName_ = new System.Windows.Forms.TextBox();
			this.lblName_ = new System.Windows.Forms.Label();
			this.dataIntergreenMatrix_ = new DRAVOLIA.Vision.Vissig.IntergreenMatrixDataGridView();
			((System.ComponentModel.ISupportInitialize)(this.dataIntergreenMatrix_)).BeginInit();
			this.SuspendLayout();
			// 
			// txtName_
			// 
			this.txtName_.Location = new System.Drawing.Point(58, 5);
			this.txtName_.Name = "txtName_";
			this.txtName_.Size = new System.Drawing.Size(608, 23);
			this.txtName_.TabIndex = 6;
			this.txtName_.Validated += new System.EventHandler(this.txtName_Validated);
			// 
			// lblName_
			// 
			this.lblName_.AutoSize = true;
			this.lblName_.Location = new System.Drawing.Point(10, 8);
			this.lblName_.Name = "lblName_";
			this.lblName_.Size = new System.Drawing.Size(42, 15);
			this.lblName_.TabIndex = 7;
			this.lblName_.Text = "Name:";
			// 
			// dataIntergreenMatrix_
			// 
			this.dataIntergreenMatrix_.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
						| System.Windows.Forms.AnchorStyles.Left)
						| System.Windows.Forms.AnchorStyles.Right)));
			this.dataIntergreenMatrix_.BackgroundColor = System.Drawing.SystemColors.Control;
			this.dataIntergreenMatrix_.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dataIntergreenMatrix_.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.dataIntergreenMatrix_.Configuration = null;
			this.dataIntergreenMatrix_.Location = new System.Drawing.Point(10, 40);
			this.dataIntergreenMatrix_.Name = "dataIntergreenMatrix_";
			this.dataIntergreenMatrix_.Size = new System.Drawing.Size(653, 602);
			this.dataIntergreenMatrix_.TabIndex = 8;
			// 
			// EditIntergreenMatrixView
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
			this.Controls.Add(this.dataIntergreenMatrix_);
			this.Controls.Add(this.txtName_);
			this.Controls.Add(this.lblName_);
			this.Name = "EditIntergreenMatrixView";
			this.Size = new System.Drawing.Size(674, 658);
			((System.ComponentModel.ISupportInitialize)(this.dataIntergreenMatrix_)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.TextBox txtName_;
		private System.Windows.Forms.Label lblName_;
		private IntergreenMatrixDataGridView dataIntergreenMatrix_;

		// Current intergreen matrix
		private IntergreenMatrix currentIntergreenMatrix_;

		// Flag for disabling change events triggered programatically
		bool isInitializing_;
		#endregion
	}
}
