/*
 * Helpers that tie native memory to disposable managed objects. UnicodeStringMarshaler copies a
 * string into HGlobal memory as null-terminated UTF-16, writes the pointer through the caller's
 * char**, and frees the memory on dispose. NativePointerHolder releases its pointer through
 * Module1.FreeNative. marshal_context disposes every IDisposable held in its clean-up list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Runtime.ExceptionServices;

namespace msclr.interop
{
    internal class context_node_base
    {
        /// <summary>
        /// Static flag shared by all derived types; it starts as true.
        /// </summary>
        public static bool _Needs_Context = true;

        public context_node_base()
        {
        }
    }

    internal class UnicodeStringMarshaler : context_node_base, IDisposable
    {
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                FreeNative();
            }
            else
            {
                FreeNative();
            }
        }

        /// <summary>
        /// Marshal.StringToHGlobalUni returns IntPtr.Zero for a null string, so *_to_object becomes
        /// null and FreeNative later skips freeing. For "Hello" it allocates 12 bytes, 6 UTF-16
        /// characters including the terminator.
        /// </summary>
        public unsafe UnicodeStringMarshaler(char** _to_object, string _from_object)
        {
            _ip = Marshal.StringToHGlobalUni(_from_object);
            *_to_object = (char*)_ip.ToPointer();
            // Keeps the object reachable until the pointer has been written back.
            GC.KeepAlive(this);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void DisposeManaged()
        {
            FreeNative();
        }

        /// <summary>
        /// _ip is reset after freeing, so a second call frees nothing.
        /// </summary>
        private void FreeNative()
        {
            if (_ip != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(_ip);
                _ip = IntPtr.Zero;
            }
        }

        private IntPtr _ip;
    }

    /// <summary>
    /// Owns one native pointer that Module1.FreeNative releases on either dispose path.
    /// </summary>
    internal class NativePointerHolder : context_node_base, IDisposable
    {
        [HandleProcessCorruptedStateExceptions()]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                DisposeManaged();
            }
            else
            {
                FreeNative();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Both dispose paths free and then set _ptr to null, so a repeated call passes null to
        /// Module1.FreeNative.
        /// </summary>
        unsafe void DisposeManaged()
        {
            Module1.FreeNative((void*)_ptr);
            _ptr = null;
            GC.KeepAlive(this);
        }

        unsafe void FreeNative()
        {
            Module1.FreeNative((void*)_ptr);
            _ptr = null;
            GC.KeepAlive(this);
        }

        private unsafe sbyte* _ptr;
    }

    internal class marshal_context: IDisposable
    {
        public marshal_context()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                CleanUp();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Walks the linked list from head to tail, disposing each item that implements IDisposable
        /// and skipping the rest.
        /// </summary>
        private void CleanUp()
        {
            foreach (object item in _clean_up_list)
            {
                IDisposable disposable = item as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            GC.KeepAlive(this);
        }

        public class Sentinel
        {
            public Sentinel()
            {
            }
        }

        /// <summary>
        /// Readonly only fixes the list reference; items can still be added to the list.
        /// </summary>
        internal readonly LinkedList<object> _clean_up_list = new LinkedList<object>();
    }
}
