/*
 * Defines the exceptions reported when a module fails to load, and a process-wide registry of
 * cleanup callbacks. ModuleLoadExceptionHandlerException adds a second, nested exception to the
 * primary one and keeps it through serialization and ToString. ModuleUninitializer gathers
 * handlers on a stack and runs them when the application domain unloads or the process exits.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.Serialization;
using System.Security;
using System.Security.Permissions;
using System.Security.Policy;

namespace CrtImplementationDetails
{
	[Serializable]
	internal class ModuleLoadException : Exception
	{
		/// <summary>
		/// Fixed message text for the case where a second exception follows the primary load
		/// failure.
		/// </summary>
		public const string Nested = "A nested exception occurred after the primary exception that caused the C++ module to fail to load.\n";

		/// <summary>
		/// Deserialization constructor that a [Serializable] exception needs so the runtime can
		/// rebuild it from SerializationInfo.
		/// </summary>
		protected ModuleLoadException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
		}

		public ModuleLoadException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		public ModuleLoadException(string message)
			: base(message)
		{
		}
	}

	[Serializable]
	internal class ModuleLoadExceptionHandlerException : ModuleLoadException
	{
		/// <summary>
		/// Second exception, kept apart from InnerException; ToString prints InnerException as the
		/// primary exception and this one as the nested exception.
		/// </summary>
		private Exception nestedException;

		private const string formatString = "\n{0}: {1}\n--- Start of primary exception ---\n{2}\n--- End of primary exception ---\n\n--- Start of nested exception ---\n{3}\n--- End of nested exception ---\n";

		public Exception NestedException
		{
			get
			{
				return nestedException;
			}
			set
			{
				nestedException = value;
			}
		}

		protected ModuleLoadExceptionHandlerException(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			// Reads the key that GetObjectData writes, so the two names must match or the nested
			// exception is lost on a round trip.
			nestedException = (Exception)info.GetValue("NestedException", typeof(Exception));
		}

		public ModuleLoadExceptionHandlerException(string message, Exception innerException, Exception nestedException)
			: base(message, innerException)
		{
			NestedException = nestedException;
		}

		public override string ToString()
		{
			// A null inner or nested exception becomes an empty string, so with no nested
			// exception the text between its start and end markers is empty.
			string innerString = ((InnerException != null) ? InnerException.ToString() : string.Empty);
			string nestedString = ((NestedException != null) ? NestedException.ToString() : string.Empty);
			return string.Format(formatString, new object[4]
			{
				GetType(),
				(Message != null) ? Message : string.Empty,
				(innerString != null) ? innerString : string.Empty,
				(nestedString != null) ? nestedString : string.Empty
			});
		}

		/// <summary>
		/// Stores the standard exception fields through the base call first, then adds the nested
		/// exception under "NestedException", typed as Exception.
		/// </summary>
		[SecurityCritical]
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("NestedException", NestedException, typeof(Exception));
		}
	}

	/// <summary>
	/// A Stack enumerates from the most recent push, so handlers run in reverse order of
	/// registration: if A is pushed and then B, B runs before A.
	/// </summary>
	internal class ModuleUninitializer : Stack
	{
		private static object @lock = new object();

		/// <summary>
		/// Single instance; the constructor is private, and creating this instance subscribes to
		/// the unload and exit events.
		/// </summary>
		internal static ModuleUninitializer _ModuleUninitializer = new ModuleUninitializer();

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			lock (@lock)
			{
				// Prepares the handler ahead of time for a constrained execution region, so it
				// need not be JIT-compiled while unloading.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler handler = SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += handler;
			AppDomain.CurrentDomain.ProcessExit += handler;
		}

		[SecurityCritical]
		[PrePrepareMethod]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			// Shares the lock with AddHandler, so another thread cannot push a handler while the
			// stack is being enumerated.
			lock (@lock)
			{
				foreach (EventHandler item in this)
				{
					item(source, arguments);
				}
			}
		}
	}
}
