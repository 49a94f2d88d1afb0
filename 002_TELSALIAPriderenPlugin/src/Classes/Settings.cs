/*
 * Persists plugin settings in a per-user registry key. The constructor applies defaults and then
 * loads, and a missing key is created at once from those defaults. Save writes only the fields
 * that are set. MapKey reads separate "Map-" values from the same key.
 */
using System;
using Microsoft.Win32;

namespace TELSALIA.Prideren.Plugin.Classes
{
	public class Settings
	{
		public string Token { get; set; }
		public string Provider { get; set; }
		public string LanguageISO { get; set; }
        public string Host { get; set; }
		public int DownloadDpi { get; set; }
		public double? PrintOffsetX { get; set; }
		public double? PrintOffsetY { get; set; }

        public string RegKey = @"Software\PrileFen\Prideren\Plugin";

		public Settings()
		{
			// Set before Load so the default survives when the key is missing or holds no
			// DownloadDpi value.
			this.DownloadDpi = 200;
			this.Load();
		}

		public void Load()
		{
			using (var regKey = Registry.CurrentUser.OpenSubKey(RegKey))
			{
				if (regKey == null)
				{
					// On first run this writes the defaults so the key exists next time.
					this.Save();
					return;
				}

				// Convert.ToString turns a missing value into an empty string, so these properties
				// end up empty, not null, after a load.
				this.Token = Convert.ToString(regKey.GetValue("Token", null));
				this.Provider = Convert.ToString(regKey.GetValue("Provider", null));
				this.LanguageISO = Convert.ToString(regKey.GetValue("LanguageISO", null));
                this.Host = Convert.ToString(regKey.GetValue("Host", null));
                // Converted through Int16, so a stored value outside -32768..32767 throws
                // OverflowException.
                this.DownloadDpi = Convert.ToInt16(regKey.GetValue("DownloadDpi", 200));

                // Offsets stay null unless the value exists, and Save relies on that to skip
                // writing them.
                if (regKey.GetValue("PrintOffsetX", null) != null) this.PrintOffsetX = Convert.ToDouble(regKey.GetValue("PrintOffsetX", null));
                if (regKey.GetValue("PrintOffsetY", null) != null) this.PrintOffsetY = Convert.ToDouble(regKey.GetValue("PrintOffsetY", null));
            }
		}

		public void Save()
		{
			var key = Registry.CurrentUser.CreateSubKey(RegKey);
			if (key == null) return;

			if (!String.IsNullOrEmpty(this.Token))
			{
				key.SetValue("Token", this.Token);
			}
			else
			{
				// Token and Provider are removed when empty. LanguageISO and Host below are not
				// removed, so their old registry values are kept.
				key.DeleteValue("Token", false);
			}

			if (!String.IsNullOrEmpty(this.Provider))
			{
				key.SetValue("Provider", this.Provider);
			}
			else
			{
				key.DeleteValue("Provider", false);
			}

			if (!String.IsNullOrEmpty(this.LanguageISO))
			{
				key.SetValue("LanguageISO", this.LanguageISO);
			}

			if (!String.IsNullOrEmpty(this.Host))
			{
				key.SetValue("Host", this.Host);
			}

			key.SetValue("DownloadDpi", this.DownloadDpi);

			if (this.PrintOffsetX != null)
			{
				key.SetValue("PrintOffsetX", this.PrintOffsetX);
			}
			if (this.PrintOffsetY != null)
			{
				key.SetValue("PrintOffsetY", this.PrintOffsetY);
			}
		}

		public bool HasUserData()
		{
			return !String.IsNullOrEmpty(this.Token);
		}

		public string MapKey(string key)
		{
			using (var regKey = Registry.CurrentUser.OpenSubKey(RegKey))
			{
				if (regKey == null) return null;
				// For example, MapKey("Foo") reads the value "Map-Foo". It returns null when the
				// key is absent and an empty string when only the value is absent.
				return Convert.ToString(regKey.GetValue("Map-" + key, null));
			}
		}
	}
}
