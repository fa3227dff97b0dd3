/*
 * Gathers the data for a license request (user, company, product, hardware id and an optional
 * license number) and turns it into the mail subject and body text. Each setter raises
 * LicenseInfoChanged only when Set reports an actual change. Changes inside the owned
 * LicenseNumber are forwarded through the same event, so listeners see one notification stream.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Security.Principal;
using GalaSoft.MvvmLight;
using SELROVIA.License.Core.Helper;
using Resources = SELROVIA.License.Manager.Properties.Resources;

namespace SELROVIA.License.Manager.Model
{
	public class LicenseInfo : ObservableObject
	{
		#region Constructor

		public LicenseInfo()
		{
			LicenseNumber = new LicenseNumber();
			LicenseNumber.LicenseNumberChanged += OnLicenseNumberChanged;
		}

		#endregion

		public event Action LicenseInfoChanged;

		private void OnLicenseNumberChanged()
		{
			LicenseInfoChanged?.Invoke();
		}

		#region Properties

		private string _userName = WindowsIdentity.GetCurrent().Name.Split('\\').Last();
		public string UserName
		{
			get => _userName;
			set
			{
				if (Set(ref _userName, value))
				{
					LicenseInfoChanged?.Invoke();
				}
			}
		}

		private string _companyName;
		public string CompanyName
		{
			get => _companyName;
			set
			{
				if (Set(ref _companyName, value))
				{
					LicenseInfoChanged?.Invoke();
				}
			}
		}

		private LicenseNumber _licenseNumber;
		public LicenseNumber LicenseNumber
		{
			get => _licenseNumber;
			set
			{
				if (Set(ref _licenseNumber, value))
				{
					LicenseInfoChanged?.Invoke();
				}
			}
		}

		public string ProductName
		{
			get
			{
				// FullName has the form Name, Version=…, Culture=…, PublicKeyToken=…. Only the
				// first two comma-separated pieces are kept, which gives the simple name and the
				// Version entry, and the value is recomputed on every read.
				string[] entryName = Assembly.GetEntryAssembly().FullName.Split(',');
				return $"{entryName[0]}, {entryName[1]}";
			}
		}

		/// <summary>
		/// Computed once per instance by HardwareIdHelper when the object is constructed; a later
		/// set replaces it and raises LicenseInfoChanged.
		/// </summary>
		private string _hardwareId = HardwareIdHelper.HardwareId();
		public string HardwareId
		{
			get => _hardwareId;
			set
			{
				if (Set(ref _hardwareId, value))
				{
					LicenseInfoChanged?.Invoke();
				}
			}
		}

        #endregion

        public string LicenseRequestSubjectText()
        {
            return $"LicenseRequest: {CompanyName}_{ProductName}";
        }

        public string LicenseRequestBodyText()
        {
            // LicenseNumber.ToString() is empty unless all three parts form a valid number, so an
            // incomplete or wrong-checksum entry picks RequestText exactly as an empty entry does.
            string body = string.IsNullOrEmpty(LicenseNumber.ToString()) ? Resources.RequestText : Resources.FreeRequestText;

            body += $"{Environment.NewLine}{Environment.NewLine}" +
                    $"**************************************************{Environment.NewLine}" +
                    $"{CompanyName}{Environment.NewLine}" +
                    $"{UserName}{Environment.NewLine}" +
                    $"{ProductName}{Environment.NewLine}" +
                    $"{HardwareId}";

            // The number line is appended after the hardware id only under the same non-empty
            // condition used to choose the text.
            if (!string.IsNullOrEmpty(LicenseNumber.ToString()))
            {
                body += $"{Environment.NewLine}{LicenseNumber}";
            }

            return body;
        }
    }
}
