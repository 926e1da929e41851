/*
 * Empty hot-reload hooks: Conditional DEBUG removes every call, arguments included, from non-DEBUG
 * builds, and in DEBUG builds the calls do nothing.
 */
using Avalonia;

using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace HotAvalonia;

[ExcludeFromCodeCoverage]
internal static class AvaloniaHotReloadExtensions
{
	[Conditional("DEBUG")]
	public static void EnableHotReload(this Application? app, string? appFilePath = null)
	{
	}

	[Conditional("DEBUG")]
	public static void DisableHotReload(this Application? app)
	{
	}
}
