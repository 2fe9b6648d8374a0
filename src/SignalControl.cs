using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// The signal control (controller) being edited: the root of the model. It holds the signal groups,
	/// intergreen matrices, stages, interstage programs, signal programs (signal group based and stage based),
	/// daily signal program lists, detectors, calling points and calling-point pairs, each kept sorted by id.
	/// </summary>
	/// <remarks>
	/// The Add/Remove/Rename methods only change the collections (and, for signal groups and stages, the
	/// stage activations, see <see cref="AddSignalGroup(int)"/>); objects elsewhere that refer to an id
	/// (intergreen items, signal group programs, EPICS demands, ...) are the business of the commands.
	/// </remarks>
	[Serializable]
	[DebuggerDisplay("{id_} ({name_})")]
	public class SignalControl : BaseObject
	{
		#region Constants

		/// <summary>
		/// The maximum cycle time of a signal program in seconds (as the views' numeric fields show it).
		/// </summary>
		public const int MAX_CYCLE_TIME = 500;

		#endregion

		#region Members

		private SortedDictionary<int, SignalGroup> signalGroups_ = new SortedDictionary<int, SignalGroup>();
		private SortedDictionary<int, IntergreenMatrix> intergreens_ = new SortedDictionary<int, IntergreenMatrix>();
		private SortedDictionary<int, Stage> stages_ = new SortedDictionary<int, Stage>();
		private SortedDictionary<int, InterstageProgram> interstagePrograms_ = new SortedDictionary<int, InterstageProgram>();
		private SortedDictionary<int, SignalGroupBasedSignalProgram> signalPrograms_ = new SortedDictionary<int, SignalGroupBasedSignalProgram>();
		private SortedDictionary<int, DailySignalProgramList> dailySignalProgramLists_ = new SortedDictionary<int, DailySignalProgramList>();
		private SortedDictionary<int, Detector> detectors_ = new SortedDictionary<int, Detector>();
		private SortedDictionary<int, CallingPoint> callingPoints_ = new SortedDictionary<int, CallingPoint>();
		private SortedDictionary<int, CallingPointPair> callingPointPairs_ = new SortedDictionary<int, CallingPointPair>();

		private Infrastructure infrastructure_ = new Infrastructure();
		private SignalControlOptimization optimization_ = new SignalControlOptimization();

		private int defaultIntergreenMatrix_;
		private int frequency_;
		private bool interstagesUsingMinDurations_;
		private int epicsLogLevel_;
		private int epicsTimeHorizon_ = 100000;

		#endregion

		#region Construction

		/// <summary>
		/// Creates an empty signal control.
		/// </summary>
		/// <param name="id">The id of the signal control.</param>
		public SignalControl(int id)
			: base(id)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// The signal groups, sorted by id.
		/// </summary>
		public ICollection<SignalGroup> SignalGroups
		{
			get { return signalGroups_.Values; }
		}

		/// <summary>
		/// The intergreen matrices, sorted by id.
		/// </summary>
		public ICollection<IntergreenMatrix> Intergreens
		{
			get { return intergreens_.Values; }
		}

		/// <summary>
		/// The stages, sorted by id.
		/// </summary>
		public ICollection<Stage> Stages
		{
			get { return stages_.Values; }
		}

		/// <summary>
		/// The interstage programs, sorted by id.
		/// </summary>
		public ICollection<InterstageProgram> InterstagePrograms
		{
			get { return interstagePrograms_.Values; }
		}

		/// <summary>
		/// The signal programs (signal group based <see cref="SignalProgram"/>s and stage based
		/// <see cref="StageProgram"/>s), sorted by id.
		/// </summary>
		public ICollection<SignalGroupBasedSignalProgram> SignalPrograms
		{
			get { return signalPrograms_.Values; }
		}

		/// <summary>
		/// The daily signal program lists, sorted by id.
		/// </summary>
		public ICollection<DailySignalProgramList> DailySignalProgramLists
		{
			get { return dailySignalProgramLists_.Values; }
		}

		/// <summary>
		/// The detectors, sorted by id.
		/// </summary>
		public ICollection<Detector> Detectors
		{
			get { return detectors_.Values; }
		}

		/// <summary>
		/// The calling points, sorted by id.
		/// </summary>
		public ICollection<CallingPoint> CallingPoints
		{
			get { return callingPoints_.Values; }
		}

		/// <summary>
		/// The calling-point pairs, sorted by id.
		/// </summary>
		public ICollection<CallingPointPair> CallingPointPairs
		{
			get { return callingPointPairs_.Values; }
		}

		/// <summary>
		/// The infrastructure of the junction (driving side, crosswalks) used to draw the stages.
		/// </summary>
		public Infrastructure Infrastructure
		{
			get { return infrastructure_; }
		}

		/// <summary>
		/// The state of the signal program optimization of this signal control.
		/// </summary>
		public SignalControlOptimization Optimization
		{
			get { return optimization_; }
		}

		/// <summary>
		/// The id of the default intergreen matrix (0 if none).
		/// </summary>
		public int DefaultIntergreenMatrix
		{
			get { return defaultIntergreenMatrix_; }
			set { defaultIntergreenMatrix_ = value; }
		}

		/// <summary>
		/// The controller frequency in Hz (0 if not set: the configuration's frequency applies).
		/// </summary>
		public int Frequency
		{
			get { return frequency_; }
			set { frequency_ = value; }
		}

		/// <summary>
		/// The shortest duration the controller can switch, in milliseconds: one controller step
		/// (1000 / <see cref="Frequency"/>; 1000 while no frequency is set).
		/// </summary>
		public int MinimalDuration
		{
			get { return Configuration.MillisecondsPerSecond / (frequency_ > 0 ? frequency_ : 1); }
		}

		/// <summary>
		/// Whether interstage programs respect the minimum durations of the signal states.
		/// </summary>
		public bool InterstagesUsingMinDurations
		{
			get { return interstagesUsingMinDurations_; }
			set { interstagesUsingMinDurations_ = value; }
		}

		/// <summary>
		/// The EPICS log level (0 - no logs ... 4 - all logs).
		/// </summary>
		public int EpicsLogLevel
		{
			get { return epicsLogLevel_; }
			set { epicsLogLevel_ = value; }
		}

		/// <summary>
		/// The time horizon of the EPICS optimization in milliseconds.
		/// </summary>
		public int EpicsTimeHorizon
		{
			get { return epicsTimeHorizon_; }
			set { epicsTimeHorizon_ = value; }
		}

		#endregion

		#region Unused numbers

		/// <summary>
		/// Returns the smallest number from <paramref name="start"/> on that no object uses as id.
		/// </summary>
		/// <param name="objects">The objects whose ids are taken.</param>
		/// <param name="start">The smallest number allowed.</param>
		/// <returns>The unused number.</returns>
		public int GetUnusedNumber(IEnumerable<BaseObject> objects, int start)
		{
			HashSet<int> used = new HashSet<int>();
			foreach (BaseObject baseObject in objects)
			{
				used.Add(baseObject.Id);
			}

			int number = start;
			while (used.Contains(number))
			{
				++number;
			}
			return number;
		}

		/// <summary>
		/// Returns the smallest positive number that no signal group uses as id.
		/// </summary>
		/// <returns>The unused signal group number.</returns>
		public int GetUnusedSignalGroupNumber()
		{
			return GetUnusedNumber(signalGroups_.Values, 1);
		}

		/// <summary>
		/// Returns the smallest number from <paramref name="start"/> on that neither a signal program nor a
		/// daily signal program list uses as id (both share one range of ids).
		/// </summary>
		/// <param name="start">The smallest number allowed.</param>
		/// <returns>The unused signal program number.</returns>
		public int GetUnusedSignalProgramNumber(int start)
		{
			List<BaseObject> objects = new List<BaseObject>(signalPrograms_.Values);
			objects.AddRange(dailySignalProgramLists_.Values);
			return GetUnusedNumber(objects, start);
		}

		/// <summary>
		/// Returns the smallest positive number that neither a daily signal program list nor a signal program
		/// uses as id (both share one range of ids).
		/// </summary>
		/// <returns>The unused daily signal program list number.</returns>
		public int GetUnusedDailySignalProgramListNumber()
		{
			return GetUnusedSignalProgramNumber(1);
		}

		/// <summary>
		/// Returns the smallest positive number that no EPICS demand of any signal group uses as id.
		/// </summary>
		/// <returns>The unused demand number.</returns>
		public int GetUnusedDemandNumber()
		{
			List<BaseObject> demands = new List<BaseObject>();
			foreach (SignalGroup signalGroup in signalGroups_.Values)
			{
				demands.AddRange(signalGroup.EpicsDemands);
			}
			return GetUnusedNumber(demands, 1);
		}

		#endregion

		#region Signal groups

		/// <summary>
		/// Creates a new signal group and adds it; every stage gets the activation
		/// <see cref="StageActivation.Unknown"/> for it.
		/// </summary>
		/// <param name="id">The id of the new signal group.</param>
		/// <returns>The new signal group.</returns>
		public SignalGroup AddSignalGroup(int id)
		{
			SignalGroup signalGroup = new SignalGroup(id, true);
			signalGroups_[id] = signalGroup;
			foreach (Stage stage in stages_.Values)
			{
				stage.AddSignalGroupActivation(id, StageActivation.Unknown);
			}
			return signalGroup;
		}

		/// <summary>
		/// Adds a signal group (e.g. a copy, or one removed before); every stage that has no activation for it
		/// gets <see cref="StageActivation.Unknown"/>.
		/// </summary>
		/// <param name="signalGroup">The signal group to add.</param>
		public void AddSignalGroup(SignalGroup signalGroup)
		{
			signalGroups_[signalGroup.Id] = signalGroup;
			foreach (Stage stage in stages_.Values)
			{
				if (!stage.GetSignalGroupActivations().ContainsKey(signalGroup.Id))
				{
					stage.AddSignalGroupActivation(signalGroup.Id, StageActivation.Unknown);
				}
			}
		}

		/// <summary>
		/// Returns the signal group with the given id.
		/// </summary>
		/// <param name="id">The id of the signal group.</param>
		/// <returns>The signal group, or null if there is none.</returns>
		public SignalGroup GetSignalGroup(int id)
		{
			return GetObject(signalGroups_, id);
		}

		/// <summary>
		/// Removes the signal group with the given id. The stages keep their activation for it
		/// (a command removing the signal group for good removes them, see <see cref="Stage.RemoveSignalGroupActivation"/>).
		/// </summary>
		/// <param name="id">The id of the signal group.</param>
		public void RemoveSignalGroup(int id)
		{
			signalGroups_.Remove(id);
		}

		/// <summary>
		/// Gives a signal group a new id; the stages' activations for it move to the new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the signal group has afterwards (the old one if there is no such signal group
		/// or the new id is taken).</returns>
		public int RenameSignalGroup(int oldId, int newId)
		{
			int id = RenameObject(signalGroups_, oldId, newId);
			if (id == newId && newId != oldId)
			{
				foreach (Stage stage in stages_.Values)
				{
					StageActivation activation = stage.GetSignalGroupActivation(oldId);
					stage.RemoveSignalGroupActivation(oldId);
					stage.AddSignalGroupActivation(newId, activation);
				}
			}
			return id;
		}

		#endregion

		#region Intergreen matrices

		/// <summary>
		/// Creates a new, empty intergreen matrix and adds it.
		/// </summary>
		/// <param name="id">The id of the new intergreen matrix.</param>
		/// <returns>The new intergreen matrix.</returns>
		public IntergreenMatrix AddIntergreenMatrix(int id)
		{
			IntergreenMatrix intergreenMatrix = new IntergreenMatrix(id);
			intergreens_[id] = intergreenMatrix;
			return intergreenMatrix;
		}

		/// <summary>
		/// Adds an intergreen matrix.
		/// </summary>
		/// <param name="intergreenMatrix">The intergreen matrix to add.</param>
		public void AddIntergreenMatrix(IntergreenMatrix intergreenMatrix)
		{
			intergreens_[intergreenMatrix.Id] = intergreenMatrix;
		}

		/// <summary>
		/// Returns the intergreen matrix with the given id.
		/// </summary>
		/// <param name="id">The id of the intergreen matrix.</param>
		/// <returns>The intergreen matrix, or null if there is none (e.g. for id 0).</returns>
		public IntergreenMatrix GetIntergreenMatrix(int id)
		{
			return GetObject(intergreens_, id);
		}

		/// <summary>
		/// Removes the intergreen matrix with the given id.
		/// </summary>
		/// <param name="id">The id of the intergreen matrix.</param>
		public void RemoveIntergreenMatrix(int id)
		{
			intergreens_.Remove(id);
		}

		/// <summary>
		/// Gives an intergreen matrix a new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the intergreen matrix has afterwards (the old one if there is no such matrix
		/// or the new id is taken).</returns>
		public int RenameIntergreenMatrix(int oldId, int newId)
		{
			return RenameObject(intergreens_, oldId, newId);
		}

		#endregion

		#region Stages

		/// <summary>
		/// Creates a new stage and adds it; its activation is <see cref="StageActivation.Unknown"/> for every signal group.
		/// </summary>
		/// <param name="id">The id of the new stage.</param>
		/// <returns>The new stage.</returns>
		public Stage AddStage(int id)
		{
			Stage stage = new Stage(id);
			AddStage(stage);
			return stage;
		}

		/// <summary>
		/// Adds a stage; it gets the activation <see cref="StageActivation.Unknown"/> for every signal group
		/// it has no activation for.
		/// </summary>
		/// <param name="stage">The stage to add.</param>
		public void AddStage(Stage stage)
		{
			IDictionary<int, StageActivation> activations = stage.GetSignalGroupActivations();
			foreach (int signalGroupId in signalGroups_.Keys)
			{
				if (!activations.ContainsKey(signalGroupId))
				{
					stage.AddSignalGroupActivation(signalGroupId, StageActivation.Unknown);
				}
			}
			stages_[stage.Id] = stage;
		}

		/// <summary>
		/// Returns the stage with the given id.
		/// </summary>
		/// <param name="id">The id of the stage.</param>
		/// <returns>The stage, or null if there is none.</returns>
		public Stage GetStage(int id)
		{
			return GetObject(stages_, id);
		}

		/// <summary>
		/// Returns the first stage (by id) that corresponds to the signal group activations of a signal program
		/// at a given time.
		/// </summary>
		/// <param name="signalProgram">The signal program.</param>
		/// <param name="time">The time within the signal program in milliseconds.</param>
		/// <param name="configuration">The configuration (signal state sequences).</param>
		/// <param name="ignoreUnknown">Whether an unknown activation matches any other
		/// (see <see cref="Stage.CorrespondsTo"/>).</param>
		/// <returns>The stage, or null if no stage corresponds.</returns>
		public Stage GetStage(SignalGroupBasedSignalProgram signalProgram, int time, Configuration configuration, bool ignoreUnknown)
		{
			Dictionary<int, StageActivation> activations = signalProgram.GetStageActivationsAt(time, configuration);
			foreach (Stage stage in stages_.Values)
			{
				if (stage.CorrespondsTo(activations, ignoreUnknown))
				{
					return stage;
				}
			}
			return null;
		}

		/// <summary>
		/// Removes the stage with the given id.
		/// </summary>
		/// <param name="id">The id of the stage.</param>
		public void RemoveStage(int id)
		{
			stages_.Remove(id);
		}

		#endregion

		#region Interstage programs

		/// <summary>
		/// Adds an interstage program.
		/// </summary>
		/// <param name="interstageProgram">The interstage program to add.</param>
		public void AddInterstageProgram(InterstageProgram interstageProgram)
		{
			interstagePrograms_[interstageProgram.Id] = interstageProgram;
		}

		/// <summary>
		/// Returns the interstage program with the given id.
		/// </summary>
		/// <param name="id">The id of the interstage program.</param>
		/// <returns>The interstage program, or null if there is none.</returns>
		public InterstageProgram GetInterstageProgram(int id)
		{
			return GetObject(interstagePrograms_, id);
		}

		/// <summary>
		/// Returns the first interstage program (by id) that leads from one stage to another.
		/// </summary>
		/// <param name="fromStage">The id of the stage the interstage starts from.</param>
		/// <param name="toStage">The id of the stage the interstage leads to.</param>
		/// <returns>The interstage program, or null if there is none.</returns>
		public InterstageProgram GetInterstageProgram(int fromStage, int toStage)
		{
			foreach (InterstageProgram interstageProgram in interstagePrograms_.Values)
			{
				if (interstageProgram.FromStage == fromStage && interstageProgram.ToStage == toStage)
				{
					return interstageProgram;
				}
			}
			return null;
		}

		/// <summary>
		/// Removes the interstage program with the given id.
		/// </summary>
		/// <param name="id">The id of the interstage program.</param>
		public void RemoveInterstageProgram(int id)
		{
			interstagePrograms_.Remove(id);
		}

		/// <summary>
		/// Gives an interstage program a new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the interstage program has afterwards (the old one if there is no such program
		/// or the new id is taken).</returns>
		public int RenameInterstageProgram(int oldId, int newId)
		{
			return RenameObject(interstagePrograms_, oldId, newId);
		}

		#endregion

		#region Signal programs

		/// <summary>
		/// Creates a new signal group based signal program and adds it.
		/// </summary>
		/// <param name="id">The id of the new signal program.</param>
		/// <returns>The new signal program.</returns>
		public SignalProgram AddSignalProgram(int id)
		{
			SignalProgram signalProgram = new SignalProgram(id);
			signalPrograms_[id] = signalProgram;
			return signalProgram;
		}

		/// <summary>
		/// Adds a signal program (signal group based or stage based).
		/// </summary>
		/// <param name="signalProgram">The signal program to add.</param>
		public void AddSignalProgram(SignalGroupBasedSignalProgram signalProgram)
		{
			signalPrograms_[signalProgram.Id] = signalProgram;
		}

		/// <summary>
		/// Creates a new stage based signal program and adds it to the signal programs.
		/// </summary>
		/// <param name="id">The id of the new stage program.</param>
		/// <returns>The new stage program.</returns>
		public StageProgram AddStageProgram(int id)
		{
			StageProgram stageProgram = new StageProgram(id);
			signalPrograms_[id] = stageProgram;
			return stageProgram;
		}

		/// <summary>
		/// Returns the signal program (signal group based or stage based) with the given id.
		/// </summary>
		/// <param name="id">The id of the signal program.</param>
		/// <returns>The signal program, or null if there is none.</returns>
		public SignalGroupBasedSignalProgram GetSignalProgram(int id)
		{
			return GetObject(signalPrograms_, id);
		}

		/// <summary>
		/// Returns the stage based signal programs, sorted by id.
		/// </summary>
		/// <returns>The stage programs among the signal programs.</returns>
		public List<StageProgram> StagePrograms()
		{
			List<StageProgram> stagePrograms = new List<StageProgram>();
			foreach (SignalGroupBasedSignalProgram signalProgram in signalPrograms_.Values)
			{
				StageProgram stageProgram = signalProgram as StageProgram;
				if (stageProgram != null)
				{
					stagePrograms.Add(stageProgram);
				}
			}
			return stagePrograms;
		}

		/// <summary>
		/// Removes the signal program (signal group based or stage based) with the given id, if there is one.
		/// </summary>
		/// <param name="id">The id of the signal program.</param>
		public void RemoveSignalProgram(int id)
		{
			signalPrograms_.Remove(id);
		}

		/// <summary>
		/// Gives a signal program a new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the signal program has afterwards (the old one if there is no such program
		/// or the new id is taken).</returns>
		public int RenameSignalProgram(int oldId, int newId)
		{
			return RenameObject(signalPrograms_, oldId, newId);
		}

		#endregion

		#region Daily signal program lists

		/// <summary>
		/// Creates a new, empty daily signal program list and adds it.
		/// </summary>
		/// <param name="id">The id of the new daily signal program list.</param>
		/// <returns>The new daily signal program list.</returns>
		public DailySignalProgramList AddDailySignalProgramList(int id)
		{
			DailySignalProgramList dailySignalProgramList = new DailySignalProgramList(id);
			dailySignalProgramLists_[id] = dailySignalProgramList;
			return dailySignalProgramList;
		}

		/// <summary>
		/// Adds a daily signal program list.
		/// </summary>
		/// <param name="dailySignalProgramList">The daily signal program list to add.</param>
		public void AddDailySignalProgramList(DailySignalProgramList dailySignalProgramList)
		{
			dailySignalProgramLists_[dailySignalProgramList.Id] = dailySignalProgramList;
		}

		/// <summary>
		/// Returns the daily signal program list with the given id.
		/// </summary>
		/// <param name="id">The id of the daily signal program list.</param>
		/// <returns>The daily signal program list, or null if there is none.</returns>
		public DailySignalProgramList GetDailySignalProgramList(int id)
		{
			return GetObject(dailySignalProgramLists_, id);
		}

		/// <summary>
		/// Removes the daily signal program list with the given id.
		/// </summary>
		/// <param name="id">The id of the daily signal program list.</param>
		public void RemoveDailySignalProgramList(int id)
		{
			dailySignalProgramLists_.Remove(id);
		}

		/// <summary>
		/// Gives a daily signal program list a new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the list has afterwards (the old one if there is no such list or the new id is taken).</returns>
		public int RenameDailySignalProgramList(int oldId, int newId)
		{
			return RenameObject(dailySignalProgramLists_, oldId, newId);
		}

		#endregion

		#region Detectors

		/// <summary>
		/// Creates a new detector and adds it.
		/// </summary>
		/// <param name="id">The id of the new detector.</param>
		/// <returns>The new detector.</returns>
		public Detector AddDetector(int id)
		{
			Detector detector = new Detector(id, true);
			detectors_[id] = detector;
			return detector;
		}

		/// <summary>
		/// Adds a detector.
		/// </summary>
		/// <param name="detector">The detector to add.</param>
		public void AddDetector(Detector detector)
		{
			detectors_[detector.Id] = detector;
		}

		/// <summary>
		/// Returns the detector with the given id.
		/// </summary>
		/// <param name="id">The id of the detector.</param>
		/// <returns>The detector, or null if there is none.</returns>
		public Detector GetDetector(int id)
		{
			return GetObject(detectors_, id);
		}

		/// <summary>
		/// Removes the detector with the given id.
		/// </summary>
		/// <param name="id">The id of the detector.</param>
		public void RemoveDetector(int id)
		{
			detectors_.Remove(id);
		}

		/// <summary>
		/// Gives a detector a new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the detector has afterwards (the old one if there is no such detector or the new id is taken).</returns>
		public int RenameDetector(int oldId, int newId)
		{
			return RenameObject(detectors_, oldId, newId);
		}

		#endregion

		#region Calling points

		/// <summary>
		/// Creates a new calling point and adds it.
		/// </summary>
		/// <param name="id">The id of the new calling point.</param>
		/// <returns>The new calling point.</returns>
		public CallingPoint AddCallingPoint(int id)
		{
			CallingPoint callingPoint = new CallingPoint(id, true);
			callingPoints_[id] = callingPoint;
			return callingPoint;
		}

		/// <summary>
		/// Adds a calling point.
		/// </summary>
		/// <param name="callingPoint">The calling point to add.</param>
		public void AddCallingPoint(CallingPoint callingPoint)
		{
			callingPoints_[callingPoint.Id] = callingPoint;
		}

		/// <summary>
		/// Returns the calling point with the given id.
		/// </summary>
		/// <param name="id">The id of the calling point.</param>
		/// <returns>The calling point, or null if there is none.</returns>
		public CallingPoint GetCallingPoint(int id)
		{
			return GetObject(callingPoints_, id);
		}

		/// <summary>
		/// Removes the calling point with the given id.
		/// </summary>
		/// <param name="id">The id of the calling point.</param>
		public void RemoveCallingPoint(int id)
		{
			callingPoints_.Remove(id);
		}

		/// <summary>
		/// Gives a calling point a new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the calling point has afterwards (the old one if there is no such calling point
		/// or the new id is taken).</returns>
		public int RenameCallingPoint(int oldId, int newId)
		{
			return RenameObject(callingPoints_, oldId, newId);
		}

		#endregion

		#region Calling-point pairs

		/// <summary>
		/// Creates a new calling-point pair and adds it.
		/// </summary>
		/// <param name="id">The id of the new calling-point pair.</param>
		/// <returns>The new calling-point pair.</returns>
		public CallingPointPair AddCallingPointPair(int id)
		{
			CallingPointPair callingPointPair = new CallingPointPair(id);
			callingPointPairs_[id] = callingPointPair;
			return callingPointPair;
		}

		/// <summary>
		/// Adds a calling-point pair.
		/// </summary>
		/// <param name="callingPointPair">The calling-point pair to add.</param>
		public void AddCallingPointPair(CallingPointPair callingPointPair)
		{
			callingPointPairs_[callingPointPair.Id] = callingPointPair;
		}

		/// <summary>
		/// Returns the calling-point pair with the given id.
		/// </summary>
		/// <param name="id">The id of the calling-point pair.</param>
		/// <returns>The calling-point pair, or null if there is none.</returns>
		public CallingPointPair GetCallingPointPair(int id)
		{
			return GetObject(callingPointPairs_, id);
		}

		/// <summary>
		/// Removes the calling-point pair with the given id.
		/// </summary>
		/// <param name="id">The id of the calling-point pair.</param>
		public void RemoveCallingPointPair(int id)
		{
			callingPointPairs_.Remove(id);
		}

		/// <summary>
		/// Gives a calling-point pair a new id.
		/// </summary>
		/// <param name="oldId">The current id.</param>
		/// <param name="newId">The new id.</param>
		/// <returns>The id the calling-point pair has afterwards (the old one if there is no such pair
		/// or the new id is taken).</returns>
		public int RenameCallingPointPair(int oldId, int newId)
		{
			return RenameObject(callingPointPairs_, oldId, newId);
		}

		#endregion

		#region Private helpers

		private static T GetObject<T>(SortedDictionary<int, T> objects, int id) where T : BaseObject
		{
			T result;
			if (!objects.TryGetValue(id, out result))
			{
				return null;
			}
			return result;
		}

		private static int RenameObject<T>(SortedDictionary<int, T> objects, int oldId, int newId) where T : BaseObject
		{
			T baseObject = GetObject(objects, oldId);
			if (baseObject == null || objects.ContainsKey(newId))
			{
				return oldId;
			}

			objects.Remove(oldId);
			baseObject.Id = newId;
			objects.Add(newId, baseObject);
			return newId;
		}

		#endregion
	}
}
