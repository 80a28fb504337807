/*
 * Bit flags configuring the container setup; each named flag is a distinct power of two, and
 * Production combines UseFileStore, UseGui and UseThreadingForWebMaps into 1 + 2 + 16 = 19 (0x13).
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Maperitive
{
	[SuppressMessage("Microsoft.Naming", "CA1726:UsePreferredTerms", MessageId = "Flags")]
	[Flags]
	public enum MaperitiveChestFlags
	{
		None = 0,
		UseFileStore = 1,
		UseGui = 1 << 1,
		DeletePreviousStoreFile = 1 << 2,
		UseIdentityProjection = 1 << 3,
		UseThreadingForWebMaps = 1 << 4,
		DoNotRegisterScriptExecutor = 1 << 5,
		LoadStore = 1 << 6,
		PersistStore = 1 << 7,
		ConsoleMode = 1 << 8,
		ParallelRendering = 1 << 9,
		Production = UseFileStore | UseGui | UseThreadingForWebMaps
	}
}
