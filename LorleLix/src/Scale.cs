/*
 * One networked scale's settings, serialized as an item of Config.Scales.
 */
using System;
using Microsoft.Win32;
using System.Security.AccessControl;
using System.Xml.Serialization;

namespace LorleLix {
	[Serializable]
	public class Scale {
		public int LogicalNumber {get; set;}
		public string Name {get; set;}
		public ScaleModel Model {get; set;}
		/// <summary>
		/// XmlSerializer writes this array as base64 text.
		/// </summary>
		public byte[] IpBytes {get; set;}
		public UInt16 Port {get; set;}
		public int ScalesGroup {get; set;}
	}

}
