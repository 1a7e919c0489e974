/*
 * Keeps the scale list as XML text in a "Config" value of a registry class key named by a GUID.
 * FindClassNode finds that key under CLSID or, failing that, under Wow6432Node\CLSID. Load
 * deserializes the value, Update copies Load's scales into this instance, and Save serializes this
 * instance back. Each public method reports problems through an out Exception instead of throwing.
 */
using System;
using System.Collections.Generic;
using Microsoft.Win32;
using System.Xml.Serialization;
using System.Text;
using System.IO;

namespace LorleLix {
	public enum ScaleModel {
		Dibal500
	}

	public class Config {
	
		public Config () {
			Scales = new List<Scale>();
		}

		public List<Scale> Scales { get; set; }




		/// <summary>
		/// Returns an open key that the caller must close, or null when neither location has it.
		/// Each intermediate key is closed here before returning.
		/// </summary>
		private static RegistryKey FindClassNode(string name, bool writable = false) {
			var classes = Registry.ClassesRoot.OpenSubKey("CLSID");
			if (classes != null)
			{
				var result = classes.OpenSubKey(name, writable);
				classes.Close();
				if ( result != null )
					return result;
			}
			var wow = Registry.ClassesRoot.OpenSubKey("Wow6432Node");
			if (wow == null)
				return null;
			classes = wow.OpenSubKey("CLSID");
			wow.Close();
			if (classes != null)
			{
				var result = classes.OpenSubKey(name, writable);
				classes.Close();
				if ( result != null )
					return result;
			}
			return null;
		}
		

		/// <summary>
		/// Returns null only when the class key is missing. When the "Config" value is absent or
		/// fails to deserialize, it still returns an empty Config but also sets exception, so
		/// callers must check both results.
		/// </summary>
		public static Config Load(string guid, out Exception exception) {
			Config config = new Config();
			try {
				RegistryKey nodeComp = FindClassNode("{" + guid + "}", false);
				if (nodeComp == null) {
					exception = new Exception("Конфигурация не может быть загружена. Требуется реинсталляция");
					return null;
				}
				
				object value = nodeComp.GetValue("Config");
				nodeComp.Close();
				if (value == null) 
					exception = new Exception("Конфигурация не найдена, но будет создана при первом сохранении");
				else {
					using (StringReader reader = new StringReader (value.ToString())) {
						XmlSerializer xr = new XmlSerializer(typeof(Config));
						config = (Config)xr.Deserialize(reader);
					}
					exception = null;
				}
			} catch (Exception) {
				exception = new Exception("Конфигурация не может быть загружена");
			}
			return config;
		}
		

		public Config Update(String guid, out Exception exception) {
			Config newconfig = Load(guid, out exception);
			if (newconfig == null) 
				return null;
			// Load returns an empty Config, not null, when the value is missing or unreadable, so
			// in those cases Scales becomes an empty list.
			Scales = newconfig.Scales;
			return this;
		}



		public bool Save(string guid, out Exception exception) {
			try {
				// The key is opened writable because SetValue follows on it.
				RegistryKey nodeComp = FindClassNode("{" + guid + "}", true) ;
				if (nodeComp == null) {
					exception = new Exception("Конфигурация недоступна. Требуется реинсталляция");
					return false;
				}

		        StringBuilder text = new StringBuilder();
		        using (StringWriter writer = new StringWriter(text)) {
			        XmlSerializer xs = new XmlSerializer(typeof(Config));
			        xs.Serialize(writer, this);
			     }

			     // Mono has no registry ACLs: GetAccessControl throws there.
			     if (Environment.OSVersion.Platform == PlatformID.Win32NT) {
			         nodeComp.SetAccessControl(nodeComp.GetAccessControl());
			     }
			     // The whole configuration is stored as one string value, which Load reads back
			     // with ToString.
			     nodeComp.SetValue("Config", text.ToString());
			     nodeComp.Close();
				 exception = null;
			} catch (Exception) {
				exception = new Exception("Ошибка при попытке сохранения конфигурации");
				return false;
			}

			return true;
		}


	}
}
