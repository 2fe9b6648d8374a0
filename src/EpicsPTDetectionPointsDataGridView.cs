using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Grid of the detection points of a public-transport demand: one row per detection point (its id is the
	/// travel time, shown in [s]) with its calling-point pair (combo-box column), whether the vehicles have their
	/// own lane and the fastest, slow and slowest travel time [s].
	/// </summary>
	public class EpicsPTDetectionPointsDataGridView : ObjectsDataGridView<EpicsDetectionPoint>
	{
		private const int columnWidth = 70;

		/// <summary>
		/// Creates the grid; a travel time that is no integer is refused.
		/// </summary>
		public EpicsPTDetectionPointsDataGridView()
		{
			RefuseNonIntegers();
		}

		/// <summary>
		/// Adds the columns of the calling-point pair, the own lane and the three travel times.
		/// </summary>
		/// <param name="callingPointPairs">The calling-point pairs to choose from.</param>
		public void AddPTDetectionPointColumns(ICollection<BaseObject> callingPointPairs)
		{
			DataGridViewComboBoxColumn column = new DataGridViewComboBoxColumn();
			column.CellTemplate = new DataSourceComboBoxCell();
			AddComboBoxColumn("callingPointPair", null, Translator.DoBalanceTranslation("Calling-point pair"), 30,
				column, callingPointPairs, typeof(int));
			AddCheckboxColumn("hasOwnLane", null, Translator.DoBalanceTranslation("Has own lane"), 15);
			AddColumn("fastestTravelTime", null, Translator.DoBalanceTranslation("Fastest travel time") + " [s]", 15, typeof(int), false);
			AddColumn("slowTravelTime", null, Translator.DoBalanceTranslation("Slow travel time") + " [s]", 15, typeof(int), false);
			AddColumn("slowestTravelTime", null, Translator.DoBalanceTranslation("Slowest travel time") + " [s]", 15, typeof(int), false);

			// Mono rounds the width of each fill column, overruns the grid and scrolls it sideways on a click: only the pair column fills
			foreach (DataGridViewColumn gridColumn in Columns)
			{
				if (gridColumn != column)
				{
					gridColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.None;
					gridColumn.Width = columnWidth;
				}
			}
		}

		/// <summary>
		/// Validates the detection points of the grid and sets the error text of their rows.
		/// </summary>
		/// <param name="signalControl">The signal control holding the demands.</param>
		/// <param name="epicsDemand">The demand holding the detection points.</param>
		/// <returns>True if all detection points are valid.</returns>
		public bool ValidateDetectionPointsGrid(SignalControl signalControl, EpicsDemand epicsDemand)
		{
			bool isValid = true;

			foreach (DataRow dataRow in Data.Rows)
			{
				EpicsDetectionPoint epicsDetectionPoint = dataRow[0] as EpicsDetectionPoint;
				if (epicsDetectionPoint == null)
				{
					continue;
				}

				string errorText;
				if (!epicsDetectionPoint.Validate(signalControl, epicsDemand, out errorText))
				{
					isValid = false;
				}

				dataRow.RowError = errorText;
			}
			ShowRowErrors();

			return isValid;
		}

		/// <summary>
		/// Raises CellValidated for an edited cell once its edit has ended: the view fills the rows anew in travel-time
		/// order, and Mono would then store the edited value in the cell of another detection point.
		/// </summary>
		protected override void OnCellValidated(DataGridViewCellEventArgs e)
		{
			if (!RaiseCellValidatedAfterEdit(e))
			{
				base.OnCellValidated(e);
			}
		}
	}
}
