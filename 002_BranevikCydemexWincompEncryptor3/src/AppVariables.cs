/*
 * Settings object for the program, built by passing fixed values to AppVariablesBase.
 */
using Microsoft.Win32;
using Branevik.Lib.Gui;

namespace Branevik.Cydemex.WincompEncryptor32
{
	public class AppVariables : AppVariablesBase
	{
		public readonly string DataDir; 
		public AppVariables()
			: base("2009", 8.4f)
		{}
	}
}
