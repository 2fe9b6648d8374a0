/*
 * Event argument types that carry object ids between the code raising an event and its handlers: a
 * single fixed id, an id a handler fills in for the sender to read back, and a collection of ids,
 * optionally with a Cancel flag the sender can read after raising.
 */
using System;
using System.Collections.Generic;

namespace DRAVOLIA.Vision.Vissig
{
	//------------------------------------------------------------------------------------
	// ObjectIndex
	// A simple class for integer encapsulation
	//------------------------------------------------------------------------------
	public class ObjectIndexEventArgs: EventArgs
	{
		private int id_;
		public ObjectIndexEventArgs(int id)
		{
			id_ = id;
		}
		public int Id
		{
			get{ return id_; }
		}
	}


	public class GetIdEventArgs: EventArgs
	{
		private int id_;
		/// <summary>
		/// Id stays 0 until a handler sets it.
		/// </summary>
		public GetIdEventArgs(){}

		public int Id { 
			get{ return id_; }
			set{ id_ = value; }
		}

	}


	public class ObjectIndexListEventArgs: EventArgs
	{
		private ICollection<int> ids_;
		public ObjectIndexListEventArgs(ICollection<int> ids)
		{
			// Keeps the reference as given, so later changes to the collection show through Ids.
			ids_ = ids;
		}
		public ICollection<int> Ids
		{
			get{ return ids_; }
		}
	}


	public class ObjectIndexListCancelEventArgs:ObjectIndexListEventArgs
	{
		private bool cancel_;
		public ObjectIndexListCancelEventArgs(ICollection<int> ids):base(ids){}
		
		public bool Cancel
		{
			get{ return cancel_; }
			set{ cancel_ = value; }
		}
	}
}
