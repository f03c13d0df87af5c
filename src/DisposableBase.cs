namespace Torrimex.Toolkit.DisposableBase
{
	using System;
	using System.Collections;
	using System.Reflection;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Base class for all dispoable classes.
	/// </summary>
	/// <remarks>
	/// Implementation of Disposable pattern from:
	/// http://msdn.microsoft.com/library/default.asp?url=/library/en-us/cpgenref/html/cpconfinalizeanddispose.asp
	/// </remarks>
	public abstract class DisposableBase : IDisposable
	{
		private EventHandler _DisposedHandler;

		public event EventHandler Disposed
		{
			// Synchronized locks on the instance, the same lock Dispose takes, so subscribing or
			// unsubscribing cannot interleave with raising Disposed.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				_DisposedHandler += value;
			}

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				_DisposedHandler -= value;
			}
		}

		protected bool _Disposed = false;

		#region IDisposable Members

		/// <summary>
		/// Dispose of this instance of the class
		/// </summary>
		public void Dispose()
		{
			// Dispose of resources held by this instance
			Dispose(true);
			// supress finalization
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Close this instance of the class
		/// </summary>
		/// <remarks>Similar to Dispose but used to signal it is closing.</remarks>
		public virtual void Close()
		{
			// Dispose of resources held by this instance
			Dispose();
		}

		#endregion

		/// <summary>
		/// Dispose of this class.
		/// </summary>
		/// <param name="disposing"></param>
		/// <remarks>
		/// This is standard behaviour to prevent public use of this as we don't want
		/// clients to call this method directly.
		/// </remarks>
		protected virtual void Dispose(bool disposing) 
		{
			// if this method is called by IDisposable.Dispose
			if (disposing) 
			{
				// Taking the lock means only the first caller sets _Disposed and raises Disposed.
				lock (this)
				{
					// don't dispose of things more that once
					if(_Disposed)
					{
						// A repeated Dispose(true) returns here and also skips DisposeFields.
						return;
					}

					_Disposed = true;

					if (_DisposedHandler != null)
					{
						// Handlers run inside the lock and before the marked fields are disposed,
						// so they can still use those fields.
						_DisposedHandler(this, EventArgs.Empty);
					}
				}

				// Cleanup instance resources; they are managed objects, so Dispose(false) from a finalizer leaves them
				DisposeFields(this);
			}
		}

		/// <summary>
		/// Iterates over any member fields that have been marked as disposable
		/// and disposes of them.
		/// </summary>
		/// <param name="obj">Object which has the fields requiring disposal, usually this.</param>
		/// <remarks> 
		/// Only handles objects that inherit from IDisposable, IList,
		/// or is a COM object.
		/// </remarks>
		public static void DisposeFields(Object obj)
		{
			// Within this instance all of the member fields should be checked for
			// inheritance from IDisposable.
			// Private fields of a base class are returned only by that class itself, so each type
			// up the hierarchy is read, with DeclaredOnly so that no field is read twice.
			for (Type type = obj.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo[] fields = type.GetFields(BindingFlags.Public    |   // include all access levels
													BindingFlags.NonPublic |
													BindingFlags.DeclaredOnly |
													BindingFlags.Instance);  // only instance fields are of interest

				foreach (FieldInfo field in fields)
				{
					// only apply disposable fields
					if(Attribute.IsDefined(field, typeof(DisposableAttribute)))
					{
						Object member = field.GetValue(obj);
						DisposeObject(member);
					}
				}
			}
		}
	
		/// <summary>
		/// Disposes of all the disposaable objects held within the object passed in.
		/// </summary>
		/// <param name="member"></param>
		/// <remarks>Will recurse over IList objects</remarks>
		protected static void DisposeObject(object member)
		{
			if (member != null)
			{
				// if its disposable, then call dispose.
				if (member is IDisposable)
				{
					((IDisposable)member).Dispose();						
					// IDisposable is checked first, so a disposable list is disposed as a whole
					// and its items are not visited.
					return;
				}

				// if its a COM object then call release on it.
				if (member.GetType().IsCOMObject)
				{
					// Releases this runtime callable wrapper's reference once.
					Marshal.ReleaseComObject(member);
					return;
				}
                
				// if its a list of things, then dispose of them one at a time.
				// this is recursive.
				if (member is IList)
				{
					IList memberList = member as IList;

					// Each item goes through the same checks; null items are skipped and nested
					// lists are walked recursively.
					foreach (Object item in memberList)
					{
						DisposeObject(item);
					}
				}
			}
		}
	}
}
