using System;
using System.IO;
using Microsoft.Win32;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The tests' own Mono registry store in a temporary folder, set before the first registry call.
    /// </summary>
    static class Store
    {
        public const string Guid = "23feb97d-5fc0-46c9-b074-20be9e71b297";
        private const string Key = @"CLSID\{" + Guid + "}";
        // Numbers 0 and 3; the second scale has no IpBytes and no port.
        public const string TwoScales = "<Config><Scales>"
            + "<Scale><LogicalNumber>0</LogicalNumber><Name>A</Name><Model>Dibal500</Model><IpBytes>fwAAAQ==</IpBytes><Port>5001</Port><ScalesGroup>2</ScalesGroup></Scale>"
            + "<Scale><LogicalNumber>3</LogicalNumber><Name>B</Name><Model>Dibal500</Model><ScalesGroup>1</ScalesGroup></Scale>"
            + "</Scales></Config>";

        static Store()
        {
            Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
        }

        /// <summary>
        /// Drops the class key, then makes it anew unless key is false, with the Config value when one is given.
        /// </summary>
        public static void Reset(string config = null, bool key = true)
        {
            Registry.ClassesRoot.DeleteSubKeyTree(Key, false);
            if (!key) return;
            var node = Registry.ClassesRoot.CreateSubKey(Key);
            if (config != null) node.SetValue("Config", config);
        }
    }
}
