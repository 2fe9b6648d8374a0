using System;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Chooses a time range of a signal group based signal program with the mouse to extract an interstage from it
	/// ("Extract interstage", <see cref="EditMode.Cut"/>): the range runs from where the button is pressed to where it is
	/// released and is reported by <see cref="InterstageExtracted"/>. The program is not changed.
	/// </summary>
	public class SignalGroupExtractInterstageSignalProgramLogic : SignalProgramLogic
	{
		#region private variables

		private BaseSignalGroupProgram program_;
		private int beginMsec_;
		private int endMsec_;

		#endregion

		#region events

		/// <summary>Occurs when a time range has been chosen (begin before end).</summary>
		public event DurationEventHandler InterstageExtracted;

		#endregion

		#region SignalProgramLogic

		/// <summary>
		/// Begins the range at a time of the program.
		/// </summary>
		/// <returns>EditMode.Cut; EditMode.Undefined outside the cycle.</returns>
		public EditMode BeginEdit(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			EditMode mode = GetEditMode(msec, signalGroupProgram, style);
			if (mode == EditMode.Cut)
			{
				program_ = signalGroupProgram;
				beginMsec_ = msec;
				endMsec_ = msec;
			}
			return mode;
		}

		/// <summary>
		/// Moves the end of the range to a time (within the cycle).
		/// </summary>
		/// <returns>False: the program does not change.</returns>
		public bool DoEditing(EditMode editMode, int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (signalGroupProgram == program_ && program_ != null)
			{
				endMsec_ = Math.Max(0, Math.Min(signalGroupProgram.SignalProgram.CycleTime, msec));
			}
			return false;
		}

		/// <summary>
		/// Ends the range and reports it if it is not empty.
		/// </summary>
		/// <returns>True if a range was reported.</returns>
		public bool CommitEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style, object tag)
		{
			if (signalGroupProgram != program_ || program_ == null)
			{
				return false;
			}
			int begin = Math.Min(beginMsec_, endMsec_);
			int end = Math.Max(beginMsec_, endMsec_);
			bool allowed = IsEditModeAllowed(editMode, signalGroupProgram, end - begin, false, style);
			CancelEditing(editMode, signalGroupProgram, style);
			if (!allowed)
			{
				return false;
			}
			OnInterstageExtracted(new DurationEventArgs(begin, end));
			return true;
		}

		/// <summary>
		/// Drops the range.
		/// </summary>
		public void CancelEditing(EditMode editMode, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			program_ = null;
		}

		/// <summary>
		/// Gets EditMode.Cut within the cycle of a signal group based signal program, else EditMode.Undefined.
		/// </summary>
		public EditMode GetEditMode(int msec, BaseSignalGroupProgram signalGroupProgram, SignalProgramStyle style)
		{
			if (signalGroupProgram == null || !(signalGroupProgram.SignalProgram is SignalProgram) || msec < 0 || signalGroupProgram.SignalProgram.CycleTime < msec)
			{
				return EditMode.Undefined;
			}
			return EditMode.Cut;
		}

		/// <summary>
		/// Checks whether a range of <paramref name="msecs"/> can be extracted: it is at least a tick of the frequency and
		/// shorter than the cycle.
		/// </summary>
		public bool IsEditModeAllowed(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, bool inFront, SignalProgramStyle style)
		{
			return mode == EditMode.Cut && signalGroupProgram != null
				&& style.Configuration.MinimalDuration <= msecs && msecs < signalGroupProgram.SignalProgram.CycleTime;
		}

		/// <summary>
		/// Gets the text for the status line: the range of the running edit.
		/// </summary>
		public string GetStatusMessage(EditMode mode, BaseSignalGroupProgram signalGroupProgram, int msecs, SignalProgramStyle style)
		{
			if (signalGroupProgram != program_ || program_ == null)
			{
				return (mode == EditMode.Cut) ? Translator.Translate("Drag over the time of the interstage to extract.") : null;
			}
			string format = style.Configuration.GetTimeFormat();
			return string.Format(Translator.Translate("Interstage from {0} to {1} sec."),
				(Math.Min(beginMsec_, endMsec_) * 0.001).ToString(format), (Math.Max(beginMsec_, endMsec_) * 0.001).ToString(format));
		}

		#endregion

		#region event raising

		/// <summary>Raises the InterstageExtracted event.</summary>
		protected virtual void OnInterstageExtracted(DurationEventArgs e)
		{
			if (InterstageExtracted != null)
			{
				InterstageExtracted(this, e);
			}
		}

		#endregion
	}
}
