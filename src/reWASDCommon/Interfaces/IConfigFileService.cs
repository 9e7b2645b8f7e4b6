/*
 * Reads, writes, validates and versions configuration files. Parse and save report success as a
 * bool and return the parsed data or an Exception through out parameters. Parsing also takes an
 * optional verbose flag and an optional JsonInfo.
 */
using XBEliteWPF.Infrastructure.KeyBindingsModel;
using System;
using JalraLia.NET.Common.Properties;
using XBEliteWPF.Infrastructure;

namespace reWASDCommon.Interfaces
{
    public interface IConfigFileService
    {
        public bool ParseConfigFile(string configFileName, out ConfigData configData, out bool someButtonsMapped, bool verbose = true, [CanBeNull] JsonInfo jsonInfo = null);
        public bool SaveConfigFile(string configFileName, ConfigData bindingsCollections, out Exception exception);
        bool ValidateConfigFile(string configFileName);
        string GetDefaultConfig();
        bool XMLGetVersion(string fileName, ref double version);
    }
}
