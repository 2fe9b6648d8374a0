using System.Collections.Generic;
using System.Drawing;

namespace DRAVOLIA.Vision.Vissig
{
	/// <summary>
	/// Defines the state of a symbol state (e.g. Signal states: AMBER, AMBER_BLINK, etc.
	/// </summary>
	internal class StateDefinition<T>
	{
		/// <summary>
		/// Protected constructor. Specific implementations decide about it they may be created or not.
		/// </summary>
		protected StateDefinition( T stateValue )
		{
			stateValue_ = stateValue;
		}

		/// <summary>
		/// Draws the symbol. Default implementation: to be overridden by specific implementations.
		/// </summary>
		public virtual void DrawState( IGraphics grfx, Rectangle bounds, Color backColor )
		{
		}

		/// <summary>
		/// The named state.
		/// </summary>
		public T StateValue
		{
			get
			{
				return stateValue_;
			}
			set
			{
				stateValue_ = value;
			}
		}
		#region private fields
		T stateValue_;
		#endregion private fields
	}


	/// <summary>
	/// A collection of StateDefinitions.
	/// </summary>
	internal class States<T>
	{
		#region public functions
		/// <summary>
		/// Adds a state.
		/// </summary>
		public void AddState( StateDefinition<T> definition )
		{
			// Insertion order is the order the Following methods step through; duplicates are
			// allowed.
			states_.Add( definition );
		}

		/// <summary>
		/// Removes a state.
		/// </summary>
		public void RemoveState( StateDefinition<T> definition )
		{
			// List.Remove drops only the first occurrence.
			states_.Remove( definition );
		}

		/// <summary>
		/// Returns the state subsequent to the <B>definition</B>.
		/// </summary>
		/// <returns>Null if the definition is unknown; the first state if it is the last in the list.</returns>
		public StateDefinition<T> GetFollowingStateDefinition( StateDefinition<T> definition )
		{
			bool stateFound = false;
			foreach ( StateDefinition<T> state in states_ )
			{
				if ( stateFound )
				{
					return state;
				}
				// Comparison is by reference; after a match, the next pass returns the following
				// entry.
				stateFound = ( state == definition );
			}
			if ( !stateFound )
			{
				return null;
			}
			// The matched definition was last, so the sequence wraps to the first. An empty list
			// returns null above.
			return states_[ 0 ];
		}

		/// <summary>
		/// Returns the state subsequent to the <B>state</B>.
		/// </summary>
		/// <returns>The default value if the state is unknown; the first state if it is the last in the list.</returns>
		public T GetFollowingState( T state )
		{
			bool stateFound = false;
			foreach ( StateDefinition<T> def in states_  )
			{
				if ( stateFound )
				{
					return def.StateValue;
				}
				// Values compare with Equals; when values repeat, the first matching entry
				// decides.
				stateFound = def.StateValue.Equals( state );
			}
			if ( !stateFound )
			{
				// For a value type this default may equal a real state, so an unknown state cannot
				// be told apart from it.
				return default(T);
			}
			return states_[ 0 ].StateValue;
		}

		/// <summary>
		/// Returns the StateDefinition corresponding to <B>state</B>. 
		/// </summary>
		public StateDefinition<T> GetStateDefinition( T state )
		{
			foreach ( StateDefinition<T> stateDev in states_ )
			{
				if ( stateDev.StateValue.Equals( state ) )
				{
					return stateDev;
				}
			}
			return null;
		}
		#endregion public functions

		#region private fields
		List<StateDefinition<T>> states_ = new List<StateDefinition<T>>();
		#endregion private fields
	}
}
