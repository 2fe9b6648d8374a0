using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Base class of all views that the main form hosts. A view is initialized once with the
	/// model it works on, entered with the id of the item to show and left before another view
	/// is shown. It tells the main form about its items through events.
	/// </summary>
	public class CommonView : UserControl
	{
		#region Fields
		private SignalControl signalControl_;
		private Configuration configuration_;
		private UserConfiguration userConfiguration_;
		private CommandProcessor commandProcessor_;
		#endregion Fields

		#region Events
		/// <summary>
		/// An item has been added to the model.
		/// </summary>
		public event ItemEventHandler ItemAdded;

		/// <summary>
		/// An item of the model has been changed.
		/// </summary>
		public event ItemEventHandler ItemChanged;

		/// <summary>
		/// An item has been removed from the model.
		/// </summary>
		public event ItemEventHandler ItemRemoved;

		/// <summary>
		/// The view asks to show the item of the given type and id.
		/// </summary>
		public event ItemEventHandler ItemSelected;

		/// <summary>
		/// The view has checked the validity of the item of the given type and id (0: of all items of the type).
		/// </summary>
		public event ItemEventHandler ItemValidityChanged;

		/// <summary>
		/// The view passes an information text for the status line.
		/// </summary>
		public event InformationEventHandler InformationChanged;
		#endregion Events

		#region Properties
		/// <summary>
		/// The signal control the view works on.
		/// </summary>
		public SignalControl SignalControl
		{
			get { return signalControl_; }
		}

		/// <summary>
		/// The configuration (signal state definitions and sequences).
		/// </summary>
		public Configuration Configuration
		{
			get { return configuration_; }
		}

		/// <summary>
		/// The user configuration (licence, language, display settings).
		/// </summary>
		public UserConfiguration UserConfiguration
		{
			get { return userConfiguration_; }
		}

		/// <summary>
		/// The command processor that runs every change of the model.
		/// </summary>
		public CommandProcessor CommandProcessor
		{
			get { return commandProcessor_; }
		}
		#endregion Properties

		#region Methods called by the main form
		/// <summary>
		/// One-time initialization of the view.
		/// </summary>
		/// <param name="signalControl">The signal control to work on.</param>
		/// <param name="configuration">The configuration.</param>
		/// <param name="userConfiguration">The user configuration.</param>
		/// <param name="commandProcessor">The command processor.</param>
		public virtual void Initialize(SignalControl signalControl, Configuration configuration,
			UserConfiguration userConfiguration, CommandProcessor commandProcessor)
		{
			signalControl_ = signalControl;
			configuration_ = configuration;
			userConfiguration_ = userConfiguration;
			commandProcessor_ = commandProcessor;
		}

		/// <summary>
		/// Called before the view is shown: fills the view with the item of the given id.
		/// </summary>
		/// <param name="id">Id of the item to show; 0 if the view shows no single item.</param>
		public virtual void EnterView(int id)
		{
		}

		/// <summary>
		/// Called when the view is going to be hidden.
		/// </summary>
		/// <param name="saveConfiguration">True if settings of the view are kept in the user configuration.</param>
		public virtual void LeaveView(bool saveConfiguration)
		{
		}

		/// <summary>
		/// Translates the texts of the view into the current language.
		/// </summary>
		public virtual void TranslateView()
		{
		}

		/// <summary>
		/// The toolbar items the main form shows while the view is shown.
		/// </summary>
		/// <returns>Collection of toolbar items; empty if the view has none.</returns>
		public virtual ICollection<ToolStripItem> GetAdditionalToolbarItems()
		{
			return new List<ToolStripItem>();
		}
		#endregion Methods called by the main form

		#region Helpers for the views
		/// <summary>
		/// Translates a text into the current language.
		/// </summary>
		/// <param name="key">The (English) text.</param>
		/// <returns>The translated text.</returns>
		protected string Translate(string key)
		{
			return Translator.Translate(key);
		}

		/// <summary>
		/// Translates an EPICS/BALANCE text into the current language.
		/// </summary>
		/// <param name="key">The (English) text.</param>
		/// <returns>The translated text.</returns>
		protected string DoBalanceTranslation(string key)
		{
			return Translator.DoBalanceTranslation(key);
		}

		/// <summary>
		/// Gets the id in a row of an objects data grid (column 1).
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns>The id.</returns>
		protected int GetId(DataGridViewRow row)
		{
			return (int)row.Cells[1].Value;
		}

		/// <summary>
		/// Gets the name in a row of an objects data grid (column 2).
		/// </summary>
		/// <param name="row">The row.</param>
		/// <returns>The name.</returns>
		protected string GetName(DataGridViewRow row)
		{
			return Convert.ToString(row.Cells[2].Value);
		}

		/// <summary>
		/// Fills the first columns of a row of an objects data grid: the object, its id and its name.
		/// </summary>
		/// <param name="row">The data row.</param>
		/// <param name="baseObject">The object.</param>
		protected void FillDataRow(DataRow row, BaseObject baseObject)
		{
			row[0] = baseObject;
			row[1] = baseObject.Id;
			row[2] = baseObject.Name;
		}

		/// <summary>
		/// Tells whether an id may not be given to an object because another object holds it.
		/// </summary>
		/// <param name="baseObject">The object that is to get the id (null for a new one).</param>
		/// <param name="objectWithId">The object that holds the id now, or null.</param>
		/// <returns>True if the id is held by another object.</returns>
		protected bool ObjectIdForbidden(BaseObject baseObject, BaseObject objectWithId)
		{
			return objectWithId != null && !ReferenceEquals(objectWithId, baseObject);
		}

		/// <summary>
		/// Asks the main form to show the item of the given type and id.
		/// </summary>
		/// <param name="itemType">Type of the item.</param>
		/// <param name="id">Id of the item.</param>
		protected void SelectItem(Type itemType, int id)
		{
			OnItemSelected(new ItemEventArgs(itemType, id));
		}

		/// <summary>
		/// Tells the main form the validity of the item of the given type and id.
		/// </summary>
		/// <param name="itemType">Type of the item.</param>
		/// <param name="id">Id of the item; 0 for the items of the type as a whole.</param>
		/// <param name="isValid">True if valid.</param>
		protected void SetValidityOfItem(Type itemType, int id, bool isValid)
		{
			OnItemValidityChanged(new ItemEventArgs(itemType, id, isValid));
		}

		/// <summary>
		/// Passes an information text to the status line of the main form.
		/// </summary>
		/// <param name="information">The text; empty to clear it.</param>
		protected void SetInformation(string information)
		{
			OnInformationChanged(new InformationEventArgs(information));
		}
		#endregion Helpers for the views

		#region Event raising
		/// <summary>
		/// Raises <see cref="ItemAdded"/>.
		/// </summary>
		protected virtual void OnItemAdded(ItemEventArgs e)
		{
			if (ItemAdded != null)
			{
				ItemAdded(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="ItemChanged"/>.
		/// </summary>
		protected virtual void OnItemChanged(ItemEventArgs e)
		{
			if (ItemChanged != null)
			{
				ItemChanged(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="ItemRemoved"/>.
		/// </summary>
		protected virtual void OnItemRemoved(ItemEventArgs e)
		{
			if (ItemRemoved != null)
			{
				ItemRemoved(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="ItemSelected"/>.
		/// </summary>
		protected virtual void OnItemSelected(ItemEventArgs e)
		{
			if (ItemSelected != null)
			{
				ItemSelected(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="ItemValidityChanged"/>.
		/// </summary>
		protected virtual void OnItemValidityChanged(ItemEventArgs e)
		{
			if (ItemValidityChanged != null)
			{
				ItemValidityChanged(this, e);
			}
		}

		/// <summary>
		/// Raises <see cref="InformationChanged"/>.
		/// </summary>
		protected virtual void OnInformationChanged(InformationEventArgs e)
		{
			if (InformationChanged != null)
			{
				InformationChanged(this, e);
			}
		}
		#endregion Event raising
	}
}
