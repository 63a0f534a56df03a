// Stand-in for the device's application services of the RSC provider "Arp": eHMI string
// localization (Arp.Services.Ehmi.Services.IStringLocalizationService), the OPC UA server's trace
// settings (Arp.Services.OpcUAServer.Services.ITraceSettingsService) and the SPNS proxy
// (Arp.Services.SpnsProxy.Services.ISpnsService, ISpnsSettingsService): a small in-memory device.
using System.Collections.Generic;
using Arp.Services.Ehmi.Services;
using Arp.Services.OpcUAServer.Services;
using Arp.Services.SpnsProxy.Services;

namespace Stubs.Runtime
{
    /// <summary>
    /// String resources per language and id: a text set reads back as set, an unknown one as null
    /// </summary>
    internal class StringLocalizationService : IStringLocalizationService
    {
        private readonly Dictionary<string, string> texts = new Dictionary<string, string>();

        public ErrorCode GetStringResource(string languageId, string id, out string text)
        {
            texts.TryGetValue(languageId + "/" + id, out text);
            return default(ErrorCode);
        }

        public ErrorCode SetStringResource(string languageId, string id, string text)
        {
            texts[languageId + "/" + id] = text;
            return default(ErrorCode);
        }
    }

    /// <summary>
    /// The server trace level: any level is taken
    /// </summary>
    internal class TraceSettingsService : ITraceSettingsService
    {
        private TraceLevel level;

        public TraceLevel GetServerTraceLevel()
        {
            return level;
        }

        public bool SetServerTraceLevel(TraceLevel level)
        {
            this.level = level;
            return true;
        }
    }

    /// <summary>
    /// SPNS requests answered with the request's bytes; a firmware update has nothing to update
    /// and leaves the status as it is
    /// </summary>
    internal class SpnsService : ISpnsService
    {
        public void Invoke(byte[] request, out byte[] response)
        {
            response = (byte[])request.Clone();
        }

        public void StartSpnsFirmwareUpdate(uint options)
        {
        }

        public SpnsFWUpdateStatus GetSpnsFirmwareUpdateStatus()
        {
            return default(SpnsFWUpdateStatus);
        }
    }

    /// <summary>
    /// SPNS settings by name: a written setting reads back as written; reading one never written
    /// fails (Success false, value null)
    /// </summary>
    internal class SpnsSettingsService : ISpnsSettingsService
    {
        private readonly Dictionary<string, byte[]> values = new Dictionary<string, byte[]>();

        public void ReadSetting(string name, out byte[] value, out SpnsSettingResult result)
        {
            result = new SpnsSettingResult { Success = values.TryGetValue(name, out value) };
        }

        public void WriteSetting(string name, byte[] value, out SpnsSettingResult result)
        {
            values[name] = value;
            result = new SpnsSettingResult { Success = true };
        }
    }
}
