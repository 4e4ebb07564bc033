using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using Xunit;

// The libraries keep their instances in static fields, so no two tests deliver at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the native stand-ins of stubs/.</summary>
internal static class Native
{
	[DllImport("TMServer")]
	internal static extern void tmstub_deliver(string text);

	[DllImport("TMClientEngine")]
	internal static extern void tmcstub_deliver(string text);

	/// <summary>sets a variable of the environment that the stand-ins read</summary>
	[DllImport("libc.so.6")]
	internal static extern int setenv(string name, string value, int overwrite);
}

/// <summary>Records each event as its args' type with all their fields.</summary>
internal sealed class Recorder
{
	internal readonly List<string> Events = new List<string>();

	internal void Record(object sender, EventArgs e)
	{
		Events.Add(e.GetType().Name + ": " + string.Join(", ",
			e.GetType().GetProperties().Select(p => p.Name + "=" + p.GetValue(e))));
	}
}
