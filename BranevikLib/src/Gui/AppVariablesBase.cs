using System.Globalization;
using System.IO;
using Branevik.Lib.Install;

namespace Branevik.Lib.Gui
{
	/// <summary>
	/// The product's version and copyright, and the vendor's details from vendor.ini in the program folder.
	/// </summary>
	public class AppVariablesBase
	{
		public string ProductVersion { get; private set; }
		public string ProductCopyright { get; private set; }
		public VendorInfo VendorInfo { get; private set; }

		public AppVariablesBase(string copyrightYear, float productVersion)
		{
			// Invariant culture keeps the decimal point, so 8.4f becomes "8.4" even where the
			// local culture writes "8,4".
			ProductVersion = productVersion.ToString(CultureInfo.InvariantCulture);
			ProductCopyright = "Copyright © " + copyrightYear;
			// GetAppDir has no trailing separator, so Path.Combine adds exactly one.
			VendorInfo = new VendorInfo(Path.Combine(Helper.GetAppDir(), "vendor.ini"));
		}
	}

	public class VendorInfo
	{
		public string ProductName { get; private set; }
		public string CompanyTechPhone { get; private set; }
		public string CompanyFaxNumber { get; private set; }
		public string CompanySalesPhone { get; private set; }
		public string CompanyTechEmail { get; private set; }
		public string CompanySalesEmail { get; private set; }
		public string CompanyUrl { get; private set; }

		public VendorInfo(string vendorIniPath)
		{
			// Each missing key, and every key when the file does not exist, yields an empty string
			// rather than null.
			IniConfigManager ini = new IniConfigManager(vendorIniPath);
			ProductName = ini.GetPrivateProfileString("Vendor", "ProductName", "");
			CompanyTechPhone = ini.GetPrivateProfileString("Vendor", "CompanyTechPhone", "");
			CompanyFaxNumber = ini.GetPrivateProfileString("Vendor", "CompanyFaxNumber", "");
			CompanySalesPhone = ini.GetPrivateProfileString("Vendor", "CompanySalesPhone", "");
			CompanyTechEmail = ini.GetPrivateProfileString("Vendor", "CompanyTechEmail", "");
			CompanySalesEmail = ini.GetPrivateProfileString("Vendor", "CompanySalesEmail", "");
			CompanyUrl = ini.GetPrivateProfileString("Vendor", "CompanyUrl", "");
		}
	}
}
