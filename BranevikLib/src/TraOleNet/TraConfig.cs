using Branevik.Lib.Install;

namespace Branevik.TraOleNet
{
	/// <summary>
	/// The appraisal program's settings, from TRA.INI in the program folder.
	/// </summary>
	public class TraConfig
	{
		public string DataDir { get; private set; }

		public TraConfig()
		{
			IniConfigManager ini = new IniConfigManager(Helper.GetTraIniPath());
			DataDir = ini.GetPrivateProfileString("Directories", "DataDir", "");
		}
	}
}
