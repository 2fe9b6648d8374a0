using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The main window: hosts the views of the licensed packages, with a navigation tree,
	/// back/forward and undo/redo, a language menu and a status line.
	/// </summary>
	public class MainForm : EmilDialog
	{
		#region Navigation mapping
		//
		// The one place that says what the navigation tree holds.
		//
		// Views are the non-abstract CommonView classes of this assembly that carry [RequiredPackage];
		// a view is hosted if the licence grants one of its packages. Each view is initialized once.
		//
		// Top nodes (id 0), in this order; views not named here follow, named by their class:
		//   SignalControlView           "Signal control"
		//   SignalGroupsView            "Signal groups"              lists SignalGroup             (SignalControl.SignalGroups)
		//   DetectorsView               "Detectors"                  [TypeRelatedView(Detector)]: edits all detectors
		//   CallingPointsView           "Calling points"             [TypeRelatedView(CallingPoint)]: edits all calling points
		//   CallingPointPairsView       "Calling-point pairs"        [TypeRelatedView(CallingPointPair)]: edits all pairs
		//   IntergreenMatricesView      "Intergreen matrices"        lists IntergreenMatrix        (SignalControl.Intergreens)
		//   EditStageAssignmentView     "Stages"                     [TypeRelatedView(Stage)]: edits all stages
		//   EditStageSequenceView       "Interstages"                lists InterstageProgram       (SignalControl.InterstagePrograms)
		//   SignalProgramView           "Signal programs"            lists SignalGroupBasedSignalProgram (SignalControl.SignalPrograms)
		//   DailySignalProgramListView  "Daily signal program lists" lists DailySignalProgramList  (SignalControl.DailySignalProgramLists)
		//   A type-related view whose type no list view lists and no object node holds (as CallingPointPairsView,
		//   EditStageAssignmentView) is a top node too: it edits all objects of its type.
		//
		// Under a list node: one node per listed object (by id) that a view edits: the view whose [TypeRelatedView]
		// names the object's type or a base type of it, entered with EnterView(object id):
		//   SignalGroup -> EditSignalGroupView, IntergreenMatrix -> EditIntergreenMatrixView,
		//   InterstageProgram -> EditInterstageView, StageProgram -> EditStageProgramView,
		//   DailySignalProgramList -> EditDailySignalProgramListView,
		//   SignalProgram -> EditSignalProgramView.
		// Under an object node:
		//   SignalGroup:  one ActivationDescriptorNode per EPICS demand of the group that a view edits
		//                 (EpicsITDemand -> EpicsITDemandView, EpicsPTDemand -> EpicsPTDemandView,
		//                 EpicsPedDemand -> EpicsPedDemandView), EnterView(demand id)
		//   StageProgram: EpicsStageParameter -> EpicsStageParametersView, EpicsBalanceParameter -> BalanceParametersView,
		//                 EnterView(stage program id)
		//
		// Every node stands for a type and an id (the Tag holds the type): the listed type with id 0 for a list
		// node, the related type of the opened view and the object id for the others. SetValidityOfItem and
		// SelectItem of the views name nodes this way; SelectItem of a type without node opens the list node
		// whose listed type is a base of it (e.g. SignalProgram -> SignalProgramView).

		private static readonly string[] topViewOrder_ =
		{
			"SignalControlView",
			"SignalGroupsView",
			"DetectorsView",
			"CallingPointsView",
			"CallingPointPairsView",
			"IntergreenMatricesView",
			"EditStageAssignmentView",
			"EditStageSequenceView",
			"SignalProgramView",
			"DailySignalProgramListView",
		};

		/// <summary>
		/// The text of the top node of a view.
		/// </summary>
		private static string GetTopNodeText(CommonView view)
		{
			switch (view.GetType().Name)
			{
				case "SignalControlView":
					return Translator.Translate("Signal control");
				case "SignalGroupsView":
					return Translator.Translate("Signal groups");
				case "DetectorsView":
					return Translator.DoBalanceTranslation("Detectors");
				case "CallingPointsView":
					return Translator.DoBalanceTranslation("Calling points");
				case "CallingPointPairsView":
					return Translator.DoBalanceTranslation("Calling-point pairs");
				case "IntergreenMatricesView":
					return Translator.Translate("Intergreen matrices");
				case "EditStageAssignmentView":
					return Translator.Translate("Stages");
				case "EditStageSequenceView":
					return Translator.Translate("Interstages");
				case "SignalProgramView":
					return Translator.Translate("Signal programs");
				case "DailySignalProgramListView":
					return Translator.Translate("Daily signal program lists");
				default:
					return view.GetType().Name;
			}
		}

		/// <summary>
		/// The type of the objects a list view lists; null if the view lists none.
		/// </summary>
		private static Type GetListedType(CommonView view)
		{
			switch (view.GetType().Name)
			{
				case "SignalGroupsView":
					return typeof(SignalGroup);
				case "IntergreenMatricesView":
					return typeof(IntergreenMatrix);
				case "EditStageSequenceView":
					return typeof(InterstageProgram);
				case "SignalProgramView":
					return typeof(SignalGroupBasedSignalProgram);
				case "DailySignalProgramListView":
					return typeof(DailySignalProgramList);
				default:
					return null;
			}
		}

		/// <summary>
		/// The objects a list view lists.
		/// </summary>
		private List<BaseObject> GetListedObjects(CommonView view)
		{
			List<BaseObject> objects = new List<BaseObject>();
			switch (view.GetType().Name)
			{
				case "SignalGroupsView":
					objects.AddRange(signalControl_.SignalGroups);
					break;
				case "IntergreenMatricesView":
					objects.AddRange(signalControl_.Intergreens);
					break;
				case "EditStageSequenceView":
					objects.AddRange(signalControl_.InterstagePrograms);
					break;
				case "SignalProgramView":
					objects.AddRange(signalControl_.SignalPrograms);
					break;
				case "DailySignalProgramListView":
					objects.AddRange(signalControl_.DailySignalProgramLists);
					break;
			}
			objects.Sort(delegate(BaseObject lhs, BaseObject rhs) { return lhs.Id.CompareTo(rhs.Id); });
			return objects;
		}

		/// <summary>
		/// Types whose objects have their nodes under a list node or an object node: a view related to
		/// one of them (or to a type derived from one) is no top node.
		/// </summary>
		private static readonly Type[] heldTypes_ =
		{
			typeof(SignalGroup), typeof(IntergreenMatrix), typeof(InterstageProgram), typeof(SignalGroupBasedSignalProgram),
			typeof(DailySignalProgramList),
			typeof(EpicsITDemand), typeof(EpicsPTDemand), typeof(EpicsPedDemand), typeof(EpicsStageParameter), typeof(EpicsBalanceParameter),
		};

		/// <summary>
		/// Adds the nodes under the node of an object.
		/// </summary>
		private void AddSubNodes(TreeNode objectNode, BaseObject baseObject)
		{
			SignalGroup signalGroup = baseObject as SignalGroup;
			if (signalGroup != null)
			{
				List<EpicsBaseDemand> demands = new List<EpicsBaseDemand>(signalGroup.EpicsDemands);
				demands.Sort(delegate(EpicsBaseDemand lhs, EpicsBaseDemand rhs) { return lhs.Id.CompareTo(rhs.Id); });
				foreach (EpicsBaseDemand demand in demands)
				{
					CommonView view = FindRelatedView(demand.GetType());
					if (view == null)
					{
						continue;
					}
					string text;
					if (demand is EpicsITDemand)
					{
						text = Translator.DoBalanceTranslation("Individual traffic demand");
					}
					else if (demand is EpicsPedDemand)
					{
						text = Translator.DoBalanceTranslation("Pedestrian demand");
					}
					else
					{
						text = Translator.DoBalanceTranslation("Public transport demand");
					}
					text += " " + demand.Id;
					Type type = GetRelatedType(view);
					ActivationDescriptorNode node = new ActivationDescriptorNode(text, demand.Id, IsValid(type, demand.Id),
						demand.IsActive, view, -1, -1);
					node.Tag = type;
					UpdateNodeColor(node);
					objectNode.Nodes.Add(node);
				}
			}
			if (baseObject is StageProgram)
			{
				AddParameterNode(objectNode, typeof(EpicsStageParameter), Translator.DoBalanceTranslation(" EPICS parameters").Trim(), baseObject.Id);
				AddParameterNode(objectNode, typeof(EpicsBalanceParameter), Translator.DoBalanceTranslation(" BALANCE parameters").Trim(), baseObject.Id);
			}
		}

		private void AddParameterNode(TreeNode objectNode, Type type, string text, int programId)
		{
			CommonView view = FindRelatedView(type);
			if (view != null)
			{
				objectNode.Nodes.Add(CreateNode(text, programId, view, type));
			}
		}
		#endregion Navigation mapping

		#region Fields
		private UserConfiguration userConfiguration_;
		private SignalControl signalControl_;
		private Configuration configuration_;
		private CommandProcessor commandProcessor_;
		private ViewProcessor viewProcessor_;

		private List<CommonView> views_ = new List<CommonView>();
		// the type named by the [TypeRelatedView] of each hosted view (null if none), read once when the view is created
		private Dictionary<CommonView, Type> relatedTypes_ = new Dictionary<CommonView, Type>();
		private CommonView currentView_;
		private int currentId_;
		// validity reported by the views, per node type and id
		private Dictionary<Tuple<Type, int>, bool> validity_ = new Dictionary<Tuple<Type, int>, bool>();
		// true while the form selects a tree node itself
		private bool isSelectingNode_;

		private MenuStrip menu_;
		private ToolStripMenuItem fileMenu_;
		private ToolStripMenuItem spinnakerImportMenuItem_;
		private ToolStripMenuItem excelExportMenuItem_;
		private ToolStripMenuItem puaExportMenuItem_;
		private ToolStripMenuItem exitMenuItem_;
		private ToolStripMenuItem editMenu_;
		private ToolStripMenuItem undoMenuItem_;
		private ToolStripMenuItem redoMenuItem_;
		private ToolStripMenuItem viewMenu_;
		private ToolStripMenuItem backMenuItem_;
		private ToolStripMenuItem forwardMenuItem_;
		private ToolStripMenuItem languageMenu_;
		private ToolStrip toolbar_;
		private ToolStripButton backButton_;
		private ToolStripButton forwardButton_;
		private ToolStripButton undoButton_;
		private ToolStripButton redoButton_;
		private List<ToolStripItem> viewToolbarItems_ = new List<ToolStripItem>();
		private SplitContainer splitContainer_;
		private TreeView tree_;
		private Panel viewPanel_;
		private StatusStrip statusStrip_;
		private ToolStripStatusLabel statusLabel_;
		#endregion Fields

		#region Construction
		/// <summary>
		/// Creates the main form for an empty signal control.
		/// </summary>
		/// <param name="userConfiguration">The user configuration with the licence.</param>
		public MainForm(UserConfiguration userConfiguration)
		{
			userConfiguration_ = userConfiguration;
			Translator.Initialize(userConfiguration_.GetLanguage());

			signalControl_ = new SignalControl(1);
			configuration_ = new Configuration();
			signalControl_.Frequency = configuration_.Frequency;
			commandProcessor_ = new CommandProcessor();
			viewProcessor_ = new ViewProcessor();

			InitializeComponent();

			commandProcessor_.CommandDone += CommandProcessor_CommandChanged;
			commandProcessor_.CommandUndone += CommandProcessor_CommandChanged;
			commandProcessor_.CommandRedone += CommandProcessor_CommandChanged;
			viewProcessor_.ViewRequired += ViewProcessor_ViewRequired;

			CreateViews();
			TranslateForm();
			BuildNavigationTree();

			// with no view, TranslateForm has put the word about the licence into the status line
			if (tree_.Nodes.Count != 0)
			{
				DescriptorNode first = (DescriptorNode)tree_.Nodes[0];
				ShowView(first.AssociatedView, first.Id);
			}
			UpdateButtons();
		}

		/// <summary>
		/// Creates and initializes one instance of each view class the licence grants.
		/// </summary>
		private void CreateViews()
		{
			List<Type> viewTypes = new List<Type>();
			foreach (Type type in Assembly.GetExecutingAssembly().GetTypes())
			{
				if (type.IsAbstract || !typeof(CommonView).IsAssignableFrom(type))
				{
					continue;
				}
				RequiredPackageAttribute required = (RequiredPackageAttribute)Attribute.GetCustomAttribute(type, typeof(RequiredPackageAttribute));
				if (required != null && userConfiguration_.License.IsPackageType(required.PackageType))
				{
					viewTypes.Add(type);
				}
			}
			viewTypes.Sort(delegate(Type lhs, Type rhs) { return string.CompareOrdinal(lhs.Name, rhs.Name); });

			foreach (Type type in viewTypes)
			{
				CommonView view = (CommonView)Activator.CreateInstance(type);
				view.Dock = DockStyle.Fill;
				view.Visible = false;
				viewPanel_.Controls.Add(view);
				view.Initialize(signalControl_, configuration_, userConfiguration_, commandProcessor_);
				view.ItemAdded += View_ItemsChanged;
				view.ItemChanged += View_ItemsChanged;
				view.ItemRemoved += View_ItemsChanged;
				view.ItemSelected += View_ItemSelected;
				view.ItemValidityChanged += View_ItemValidityChanged;
				view.InformationChanged += View_InformationChanged;
				views_.Add(view);
				TypeRelatedViewAttribute related = (TypeRelatedViewAttribute)Attribute.GetCustomAttribute(type, typeof(TypeRelatedViewAttribute));
				relatedTypes_.Add(view, related == null ? null : related.RelatedType);
			}
		}

		/// <summary>
		/// Builds the menu, the toolbar, the navigation tree, the view panel and the status line.
		/// </summary>
		private void InitializeComponent()
		{
			SuspendLayout();

			menu_ = new MenuStrip();
			fileMenu_ = new ToolStripMenuItem();
			exitMenuItem_ = new ToolStripMenuItem(string.Empty, null, ExitMenuItem_Click);
			// Entries for exports and imports go into the File menu, before the separator and Exit.
			spinnakerImportMenuItem_ = new ToolStripMenuItem(string.Empty, null, SpinnakerImportMenuItem_Click);
			excelExportMenuItem_ = new ToolStripMenuItem(string.Empty, null, ExcelExportMenuItem_Click);
			puaExportMenuItem_ = new ToolStripMenuItem(string.Empty, null, PuaExportMenuItem_Click);
			fileMenu_.DropDownItems.Add(spinnakerImportMenuItem_);
			fileMenu_.DropDownItems.Add(excelExportMenuItem_);
			fileMenu_.DropDownItems.Add(puaExportMenuItem_);
			fileMenu_.DropDownItems.Add(new ToolStripSeparator());
			fileMenu_.DropDownItems.Add(exitMenuItem_);
			editMenu_ = new ToolStripMenuItem();
			undoMenuItem_ = new ToolStripMenuItem(string.Empty, null, Undo_Click);
			redoMenuItem_ = new ToolStripMenuItem(string.Empty, null, Redo_Click);
			editMenu_.DropDownItems.Add(undoMenuItem_);
			editMenu_.DropDownItems.Add(redoMenuItem_);
			viewMenu_ = new ToolStripMenuItem();
			backMenuItem_ = new ToolStripMenuItem(string.Empty, null, Back_Click);
			forwardMenuItem_ = new ToolStripMenuItem(string.Empty, null, Forward_Click);
			viewMenu_.DropDownItems.Add(backMenuItem_);
			viewMenu_.DropDownItems.Add(forwardMenuItem_);
			languageMenu_ = new ToolStripMenuItem();
			foreach (LanguageDescriptor language in GetLanguages())
			{
				ToolStripMenuItem item = new ToolStripMenuItem(language.LongName, null, LanguageMenuItem_Click);
				item.Tag = language.Language;
				languageMenu_.DropDownItems.Add(item);
			}
			menu_.Items.AddRange(new ToolStripItem[] { fileMenu_, editMenu_, viewMenu_, languageMenu_ });

			toolbar_ = new ToolStrip();
			toolbar_.GripStyle = ToolStripGripStyle.Hidden;
			backButton_ = CreateToolbarButton(EmilIconType.PreviousView, Back_Click);
			forwardButton_ = CreateToolbarButton(EmilIconType.NextView, Forward_Click);
			undoButton_ = CreateToolbarButton(EmilIconType.Undo, Undo_Click);
			redoButton_ = CreateToolbarButton(EmilIconType.Redo, Redo_Click);
			toolbar_.Items.AddRange(new ToolStripItem[] { backButton_, forwardButton_, new ToolStripSeparator(), undoButton_, redoButton_ });

			tree_ = new TreeView();
			tree_.Dock = DockStyle.Fill;
			tree_.HideSelection = false;
			tree_.AfterSelect += Tree_AfterSelect;

			viewPanel_ = new Panel();
			viewPanel_.Dock = DockStyle.Fill;

			splitContainer_ = new SplitContainer();
			splitContainer_.Dock = DockStyle.Fill;
			splitContainer_.Size = new Size(1000, 620);
			splitContainer_.FixedPanel = FixedPanel.Panel1;
			splitContainer_.SplitterDistance = 250;
			splitContainer_.Panel1.Controls.Add(tree_);
			splitContainer_.Panel2.Controls.Add(viewPanel_);

			statusStrip_ = new StatusStrip();
			statusLabel_ = new ToolStripStatusLabel();
			statusLabel_.Spring = true;
			statusLabel_.TextAlign = ContentAlignment.MiddleLeft;
			statusStrip_.Items.Add(statusLabel_);

			// docked in reverse order of adding: menu on top, toolbar below it, status line at the bottom
			Controls.Add(splitContainer_);
			Controls.Add(toolbar_);
			Controls.Add(menu_);
			Controls.Add(statusStrip_);
			MainMenuStrip = menu_;

			ClientSize = new Size(1000, 700);
			StartPosition = FormStartPosition.CenterScreen;
			Text = string.IsNullOrEmpty(userConfiguration_.DisplayName) ? "Vissig" : userConfiguration_.DisplayName;

			ResumeLayout(true);
		}

		private ToolStripButton CreateToolbarButton(EmilIconType iconType, EventHandler onClick)
		{
			ToolStripButton button = new ToolStripButton(string.Empty, EmilIcons.GetIcon(iconType), onClick);
			button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
			return button;
		}

		/// <summary>
		/// The languages the translator knows; English (the language of the texts in the code) if it knows none.
		/// </summary>
		private static List<LanguageDescriptor> GetLanguages()
		{
			List<LanguageDescriptor> languages = new List<LanguageDescriptor>();
			ICollection<LanguageDescriptor> known = Translator.Languages;
			if (known != null)
			{
				foreach (LanguageDescriptor language in known)
				{
					if (language.Language != Languages.Default)
					{
						languages.Add(language);
					}
				}
			}
			if (languages.Count == 0)
			{
				languages.Add(new LanguageDescriptor(Languages.English, "ENG", "English"));
			}
			return languages;
		}
		#endregion Construction

		#region Properties
		/// <summary>
		/// The user configuration.
		/// </summary>
		public UserConfiguration UserConfiguration
		{
			get { return userConfiguration_; }
		}

		/// <summary>
		/// The signal control being edited.
		/// </summary>
		public SignalControl SignalControl
		{
			get { return signalControl_; }
		}

		/// <summary>
		/// The configuration.
		/// </summary>
		public Configuration Configuration
		{
			get { return configuration_; }
		}

		/// <summary>
		/// The command processor of all changes.
		/// </summary>
		public CommandProcessor CommandProcessor
		{
			get { return commandProcessor_; }
		}

		/// <summary>
		/// The back/forward history of shown views.
		/// </summary>
		public ViewProcessor ViewProcessor
		{
			get { return viewProcessor_; }
		}

		/// <summary>
		/// The hosted views (one per licensed view class).
		/// </summary>
		public IList<CommonView> Views
		{
			get { return views_.AsReadOnly(); }
		}

		/// <summary>
		/// The view shown now; null if none.
		/// </summary>
		public override CommonView CurrentView
		{
			get { return currentView_; }
		}

		/// <summary>
		/// The navigation tree.
		/// </summary>
		public TreeView NavigationTree
		{
			get { return tree_; }
		}

		/// <summary>
		/// The text of the status line.
		/// </summary>
		public string StatusText
		{
			get { return statusLabel_.Text; }
		}

		/// <summary>
		/// The File menu; entries for exports and imports are added to it.
		/// </summary>
		public ToolStripMenuItem FileMenu
		{
			get { return fileMenu_; }
		}
		#endregion Properties

		#region Navigation
		/// <summary>
		/// Shows a view with the item of the given id and records it for back/forward.
		/// </summary>
		/// <param name="view">One of the hosted views.</param>
		/// <param name="id">Id passed to EnterView.</param>
		public void ShowView(CommonView view, int id)
		{
			SwitchToView(view, id);
			viewProcessor_.AddView(new ViewItem(view, id));
			UpdateButtons();
		}

		/// <summary>
		/// Leaves the current view, enters the given one and shows its toolbar items.
		/// </summary>
		private void SwitchToView(CommonView view, int id)
		{
			if (currentView_ != null)
			{
				currentView_.LeaveView(true);
				if (currentView_ != view)
				{
					currentView_.Visible = false;
				}
			}
			foreach (ToolStripItem item in viewToolbarItems_)
			{
				toolbar_.Items.Remove(item);
			}
			viewToolbarItems_.Clear();
			statusLabel_.Text = string.Empty;

			currentView_ = view;
			currentId_ = id;
			view.Visible = true;
			view.EnterView(id);

			ICollection<ToolStripItem> items = view.GetAdditionalToolbarItems();
			if (items != null && items.Count > 0)
			{
				viewToolbarItems_.Add(new ToolStripSeparator());
				viewToolbarItems_.AddRange(items);
				toolbar_.Items.AddRange(viewToolbarItems_.ToArray());
			}
			SelectNode(FindNode(view, id));
		}

		/// <summary>
		/// Leaves and enters the current view again, e.g. after undo or redo.
		/// </summary>
		private void RefreshCurrentView()
		{
			if (currentView_ != null)
			{
				currentView_.LeaveView(true);
				currentView_.EnterView(currentId_);
			}
		}

		/// <summary>
		/// Shows the node of the given type and id; if there is none, the list node of a base type.
		/// </summary>
		private void SelectItem(Type type, int id)
		{
			DescriptorNode node = FindNode(type, id);
			if (node == null)
			{
				foreach (DescriptorNode topNode in tree_.Nodes)
				{
					Type listedType = GetListedType(topNode.AssociatedView);
					if (listedType != null && type != null && listedType.IsAssignableFrom(type))
					{
						node = topNode;
						break;
					}
				}
			}
			if (node != null)
			{
				ShowView(node.AssociatedView, node.Id);
			}
		}

		private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
		{
			DescriptorNode node = e.Node as DescriptorNode;
			if (isSelectingNode_ || node == null)
			{
				return;
			}
			if (node.AssociatedView != currentView_ || node.Id != currentId_)
			{
				ShowView(node.AssociatedView, node.Id);
			}
		}

		private void ViewProcessor_ViewRequired(object sender, ViewEventArgs e)
		{
			SwitchToView(e.Item.View, e.Item.Id);
			UpdateButtons();
		}

		private void Back_Click(object sender, EventArgs e)
		{
			viewProcessor_.Undo();
			UpdateButtons();
		}

		private void Forward_Click(object sender, EventArgs e)
		{
			viewProcessor_.Redo();
			UpdateButtons();
		}
		#endregion Navigation

		#region Navigation tree
		/// <summary>
		/// Builds the navigation tree from the hosted views and the objects of the signal control
		/// (see the navigation mapping at the top of this class).
		/// </summary>
		private void BuildNavigationTree()
		{
			List<Tuple<Type, int>> expanded = new List<Tuple<Type, int>>();
			CollectExpanded(tree_.Nodes, expanded);

			isSelectingNode_ = true;
			tree_.BeginUpdate();
			tree_.Nodes.Clear();

			foreach (CommonView view in GetTopViews())
			{
				Type listedType = GetListedType(view);
				Type nodeType = listedType != null ? listedType : GetRelatedType(view);
				ValidationDescriptorNode topNode = CreateNode(GetTopNodeText(view), 0, view, nodeType);
				tree_.Nodes.Add(topNode);
				if (listedType == null)
				{
					continue;
				}
				foreach (BaseObject baseObject in GetListedObjects(view))
				{
					CommonView objectView = FindRelatedView(baseObject.GetType());
					if (objectView == null)
					{
						continue;
					}
					ValidationDescriptorNode objectNode = CreateNode(baseObject.ToString(), baseObject.Id, objectView,
						GetRelatedType(objectView));
					topNode.Nodes.Add(objectNode);
					AddSubNodes(objectNode, baseObject);
				}
			}

			RestoreExpanded(tree_.Nodes, expanded);
			tree_.EndUpdate();
			isSelectingNode_ = false;
			if (currentView_ != null)
			{
				SelectNode(FindNode(currentView_, currentId_));
			}
		}

		/// <summary>
		/// The views that stand at the top of the tree, in the order of the mapping.
		/// </summary>
		private List<CommonView> GetTopViews()
		{
			List<Type> heldTypes = new List<Type>(heldTypes_);
			List<CommonView> topViews = new List<CommonView>();
			foreach (CommonView view in views_)
			{
				Type relatedType = GetRelatedType(view);
				bool isHeld = relatedType != null && heldTypes.Exists(delegate(Type held) { return held.IsAssignableFrom(relatedType); });
				if (!isHeld)
				{
					topViews.Add(view);
				}
			}
			topViews.Sort(delegate(CommonView lhs, CommonView rhs)
			{
				int result = GetTopViewRank(lhs).CompareTo(GetTopViewRank(rhs));
				return result != 0 ? result : string.CompareOrdinal(lhs.GetType().Name, rhs.GetType().Name);
			});
			return topViews;
		}

		private static int GetTopViewRank(CommonView view)
		{
			int rank = Array.IndexOf(topViewOrder_, view.GetType().Name);
			return rank < 0 ? topViewOrder_.Length : rank;
		}

		/// <summary>
		/// The type named by the [TypeRelatedView] of a hosted view; null if it has none.
		/// </summary>
		private Type GetRelatedType(CommonView view)
		{
			return relatedTypes_[view];
		}

		/// <summary>
		/// The hosted view whose [TypeRelatedView] names the given type or its nearest base type; null if none.
		/// </summary>
		private CommonView FindRelatedView(Type type)
		{
			for (Type t = type; t != null; t = t.BaseType)
			{
				foreach (CommonView view in views_)
				{
					if (GetRelatedType(view) == t)
					{
						return view;
					}
				}
			}
			return null;
		}

		private ValidationDescriptorNode CreateNode(string text, int id, CommonView view, Type type)
		{
			ValidationDescriptorNode node = new ValidationDescriptorNode(text, id, IsValid(type, id), view);
			node.Tag = type;
			UpdateNodeColor(node);
			return node;
		}

		private bool IsValid(Type type, int id)
		{
			bool isValid;
			return type == null || !validity_.TryGetValue(Tuple.Create(type, id), out isValid) || isValid;
		}

		private static void UpdateNodeColor(ValidationDescriptorNode node)
		{
			ActivationDescriptorNode activationNode = node as ActivationDescriptorNode;
			if (!node.IsValid)
			{
				node.ForeColor = Color.Red;
			}
			else if (activationNode != null && !activationNode.IsActive)
			{
				node.ForeColor = Color.Gray;
			}
			else
			{
				node.ForeColor = Color.Empty;
			}
		}

		private DescriptorNode FindNode(CommonView view, int id)
		{
			return FindNode(tree_.Nodes, delegate(DescriptorNode node) { return node.AssociatedView == view && node.Id == id; });
		}

		private DescriptorNode FindNode(Type type, int id)
		{
			return FindNode(tree_.Nodes, delegate(DescriptorNode node) { return (Type)node.Tag == type && node.Id == id; });
		}

		private static DescriptorNode FindNode(TreeNodeCollection nodes, Predicate<DescriptorNode> match)
		{
			foreach (TreeNode treeNode in nodes)
			{
				DescriptorNode node = treeNode as DescriptorNode;
				if (node != null && match(node))
				{
					return node;
				}
				DescriptorNode found = FindNode(treeNode.Nodes, match);
				if (found != null)
				{
					return found;
				}
			}
			return null;
		}

		private void SelectNode(TreeNode node)
		{
			isSelectingNode_ = true;
			tree_.SelectedNode = node;
			isSelectingNode_ = false;
		}

		private static void CollectExpanded(TreeNodeCollection nodes, List<Tuple<Type, int>> expanded)
		{
			foreach (TreeNode node in nodes)
			{
				if (node.IsExpanded && node is DescriptorNode)
				{
					expanded.Add(Tuple.Create((Type)node.Tag, ((DescriptorNode)node).Id));
				}
				CollectExpanded(node.Nodes, expanded);
			}
		}

		private static void RestoreExpanded(TreeNodeCollection nodes, List<Tuple<Type, int>> expanded)
		{
			foreach (TreeNode node in nodes)
			{
				if (node is DescriptorNode && expanded.Contains(Tuple.Create((Type)node.Tag, ((DescriptorNode)node).Id)))
				{
					node.Expand();
				}
				RestoreExpanded(node.Nodes, expanded);
			}
		}
		#endregion Navigation tree

		#region Events of the views
		/// <summary>
		/// An item was added, changed or removed: the tree is built anew.
		/// </summary>
		private void View_ItemsChanged(object sender, ItemEventArgs args)
		{
			BuildNavigationTree();
		}

		private void View_ItemSelected(object sender, ItemEventArgs args)
		{
			SelectItem(args.ItemType, args.Id);
		}

		private void View_ItemValidityChanged(object sender, ItemEventArgs args)
		{
			validity_[Tuple.Create(args.ItemType, args.Id)] = args.IsValid;
			ValidationDescriptorNode node = FindNode(args.ItemType, args.Id) as ValidationDescriptorNode;
			if (node != null)
			{
				node.IsValid = args.IsValid;
				UpdateNodeColor(node);
			}
		}

		private void View_InformationChanged(object sender, InformationEventArgs e)
		{
			statusLabel_.Text = e.Information;
		}
		#endregion Events of the views

		#region Undo and redo
		private void Undo_Click(object sender, EventArgs e)
		{
			if (commandProcessor_.CanUndo())
			{
				commandProcessor_.Undo();
				BuildNavigationTree();
				RefreshCurrentView();
			}
		}

		private void Redo_Click(object sender, EventArgs e)
		{
			if (commandProcessor_.CanRedo())
			{
				commandProcessor_.Redo();
				BuildNavigationTree();
				RefreshCurrentView();
			}
		}

		private void CommandProcessor_CommandChanged(object sender, CommandEventArgs commandEventArgs)
		{
			UpdateButtons();
		}

		/// <summary>
		/// Enables the back/forward and undo/redo buttons and menu entries.
		/// </summary>
		private void UpdateButtons()
		{
			backButton_.Enabled = backMenuItem_.Enabled = viewProcessor_.CanUndo();
			forwardButton_.Enabled = forwardMenuItem_.Enabled = viewProcessor_.CanRedo();
			undoButton_.Enabled = undoMenuItem_.Enabled = commandProcessor_.CanUndo();
			redoButton_.Enabled = redoMenuItem_.Enabled = commandProcessor_.CanRedo();
			undoButton_.ToolTipText = Translator.Translate("Undo") + (undoButton_.Enabled ? ": " + commandProcessor_.UndoDescription : string.Empty);
			redoButton_.ToolTipText = Translator.Translate("Redo") + (redoButton_.Enabled ? ": " + commandProcessor_.RedoDescription : string.Empty);
		}
		#endregion Undo and redo

		#region Language
		private void LanguageMenuItem_Click(object sender, EventArgs e)
		{
			Languages language = (Languages)((ToolStripMenuItem)sender).Tag;
			userConfiguration_.UserLanguage = language;
			Translator.Initialize(language);
			TranslateForm();
			BuildNavigationTree();
			if (currentView_ != null)
			{
				// the toolbar items of the view are created anew in the new language
				SwitchToView(currentView_, currentId_);
			}
			UpdateButtons();
		}

		/// <summary>
		/// Translates the menu, the toolbar and all views into the current language.
		/// </summary>
		private void TranslateForm()
		{
			fileMenu_.Text = Translator.Translate("&File");
			spinnakerImportMenuItem_.Text = Translator.Translate("Spinnaker import...");
			excelExportMenuItem_.Text = Translator.Translate("Excel export...");
			puaExportMenuItem_.Text = Translator.Translate("PUA export...");
			exitMenuItem_.Text = Translator.Translate("E&xit");
			editMenu_.Text = Translator.Translate("&Edit");
			undoMenuItem_.Text = Translator.Translate("Undo");
			redoMenuItem_.Text = Translator.Translate("Redo");
			viewMenu_.Text = Translator.Translate("&View");
			backMenuItem_.Text = Translator.Translate("Back");
			forwardMenuItem_.Text = Translator.Translate("Forward");
			languageMenu_.Text = Translator.Translate("&Language");
			foreach (ToolStripMenuItem item in languageMenu_.DropDownItems)
			{
				item.Checked = (Languages)item.Tag == userConfiguration_.GetLanguage();
			}
			backButton_.Text = Translator.Translate("Back");
			forwardButton_.Text = Translator.Translate("Forward");
			undoButton_.Text = Translator.Translate("Undo");
			redoButton_.Text = Translator.Translate("Redo");
			if (views_.Count == 0)
			{
				statusLabel_.Text = Translator.Translate("No package is licensed: there is no view to show.");
			}
			foreach (CommonView view in views_)
			{
				view.TranslateView();
			}
		}
		#endregion Language

		#region Import and export
		private void SpinnakerImportMenuItem_Click(object sender, EventArgs e)
		{
			using (OpenFileDialog dialog = new OpenFileDialog())
			{
				dialog.Title = Translator.Translate("Spinnaker import: phase times file and optional timing plans file");
				dialog.Filter = Translator.Translate("Spinnaker files (*.csv)|*.csv|All files (*.*)|*.*");
				dialog.Multiselect = true;
				if (dialog.ShowDialog(this) != DialogResult.OK)
				{
					return;
				}
				ImportSpinnakerFiles(dialog.FileNames);
			}
		}

		/// <summary>
		/// Imports a Spinnaker phase times file and an optional timing plans file (in any order) into the
		/// signal control; refuses files that are not such files of one intersection.
		/// </summary>
		/// <param name="fileNames">The one or two files chosen.</param>
		private void ImportSpinnakerFiles(string[] fileNames)
		{
			SpinnakerImporter importer = new SpinnakerImporter();
			if (!importer.CheckFiles(fileNames))
			{
				MessageBox.Show(this, Translator.Translate("Choose a Spinnaker phase times file and, optionally, the timing plans file of the same intersection."),
					userConfiguration_.DisplayName, MessageBoxButtons.OK, MessageBoxIcon.Information);
				return;
			}
			importer.DoImport(signalControl_, configuration_, userConfiguration_);
			BuildNavigationTree();
			RefreshCurrentView();
		}

		private void ExcelExportMenuItem_Click(object sender, EventArgs e)
		{
			new ExcelExport(this, SignalControl, Configuration, UserConfiguration).Export();
		}

		private void PuaExportMenuItem_Click(object sender, EventArgs e)
		{
			new PUAExport(this, SignalControl, Configuration, UserConfiguration).Export();
		}
		#endregion Import and export

		#region Closing
		private void ExitMenuItem_Click(object sender, EventArgs e)
		{
			Close();
		}

		/// <inheritdoc/>
		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			if (currentView_ != null)
			{
				currentView_.LeaveView(true);
			}
			base.OnFormClosed(e);
		}

		/// <summary>
		/// Validates the shown view only. Mono validates every child control when the form closes, also those
		/// of the hidden views, whose handlers expect the object they show; Windows validates the active control.
		/// </summary>
		public override bool ValidateChildren()
		{
			return currentView_ == null || currentView_.ValidateChildren();
		}
		#endregion Closing
	}
}
