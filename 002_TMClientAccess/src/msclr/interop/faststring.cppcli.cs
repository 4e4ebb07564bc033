/*
 * Manages native string buffers whose lifetimes are tied to disposable nodes. UnicodeStringNode
 * copies a managed string into unmanaged UTF-16 memory, hands back the pointer through a pointer
 * argument, and frees the memory on disposal. AnsiStringNode frees a native byte buffer through
 * Module1.FreeNative. marshal_context keeps such nodes in a list and disposes each IDisposable
 * entry when it is disposed itself, so pointers it produced stay valid until then.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;

namespace msclr.interop
{
	internal class context_node_base
	{
		public static bool _Needs_Context = true;
	}

	/// <summary>
	/// Holds a native ANSI buffer that is released through Module1.FreeNative on every dispose path.
	/// </summary>
	internal class AnsiStringNode : context_node_base, IDisposable
	{
		private unsafe sbyte* _ptr;

		private unsafe void CleanUp()
		{
			Module1.FreeNative(_ptr);
			_ptr = null;
			GC.KeepAlive(this);
		}

		private unsafe void FreeBuffer()
		{
			Module1.FreeNative(_ptr);
			_ptr = null;
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				Module1.FreeNative(_ptr);
				_ptr = null;
				GC.KeepAlive(this);
				return;
			}
			FreeBuffer();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}

	internal class UnicodeStringNode : context_node_base, IDisposable
	{
		private IntPtr _ip;

		public unsafe UnicodeStringNode(char** _to_object, string _from_object)
		{
			// The pointer written to *_to_object refers to this node's allocation and becomes
			// invalid once the node is disposed.
			_ip = Marshal.StringToHGlobalUni(_from_object);
			*_to_object = (char*)_ip.ToPointer();
			GC.KeepAlive(this);
		}

		private void CleanUp()
		{
			FreeString();
		}

		private void FreeString()
		{
			// Zeroing the handle after freeing lets any later dispose skip the free.
			if (_ip != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(_ip);
				_ip = IntPtr.Zero;
			}
			GC.KeepAlive(this);
		}

		[HandleProcessCorruptedStateExceptions]
		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				FreeString();
				return;
			}
			FreeString();
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}

	internal class marshal_context : IDisposable
	{
		public class ContextMarker
		{
		}

		internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();

		private void DisposeAll()
		{
			// Entries are disposed in list order, entries that are not IDisposable are skipped,
			// and the list is not cleared afterwards.
			foreach (object item in _clean_up_list)
			{
				if (item is IDisposable disposable)
				{
					disposable.Dispose();
				}
			}
			GC.KeepAlive(this);
		}

		protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (disposing)
			{
				DisposeAll();
			}
		}

		public void Dispose()
		{
			Dispose(disposing: true);
			GC.SuppressFinalize(this);
			GC.KeepAlive(this);
		}
	}
}
