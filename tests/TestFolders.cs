/*
 * Each call makes a new uniquely named folder under the temp path; tests never run in parallel.
 */
using System;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Branevik.Tests
{
	internal static class TestFolders
	{
		public static string Create()
		{
			var folder = Path.Combine(Path.GetTempPath(), "branevik-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
			return folder;
		}
	}
}
