// Stand-in for the device's Axioline services of the RSC provider "Arp"
// (Arp.Io.Axioline.Services.IAcyclicCommunicationService and IAxioMasterService): a small in-memory
// Axioline bus.
using System.Collections.Generic;
using Arp.Io.Axioline.Services;

namespace Stubs.Runtime
{
    /// <summary>
    /// PDI objects addressed by slot, subslot, index and subindex: a written object reads back as
    /// written, an object never written reads as empty
    /// </summary>
    internal class AcyclicCommunicationService : IAcyclicCommunicationService
    {
        private readonly Dictionary<PdiParam, byte[]> objects = new Dictionary<PdiParam, byte[]>();

        public PdiResult PdiRead(PdiParam pdiParam, out byte[] data)
        {
            if (!objects.TryGetValue(pdiParam, out data))
            {
                data = new byte[0];
            }
            return new PdiResult { ServiceDone = true };
        }

        public PdiResult PdiWrite(PdiParam pdiParam, byte[] data)
        {
            objects[pdiParam] = data;
            return new PdiResult { ServiceDone = true };
        }
    }

    /// <summary>
    /// Master of a bus without devices: configurations per frame reference read back as written
    /// (a created one is empty); AxioControl answers with the words it was sent; ResetMaster drops
    /// the configurations
    /// </summary>
    internal class AxioMasterService : IAxioMasterService
    {
        private readonly Dictionary<ushort, AxioDeviceConfiguration[]> configurations = new Dictionary<ushort, AxioDeviceConfiguration[]>();

        private static AxioResult Done
        {
            get { return new AxioResult { ServiceDone = true }; }
        }

        public ushort AxioControl(ushort[] inData, out ushort[] outData)
        {
            outData = (ushort[])inData.Clone();
            return 0;
        }

        public AxioResult CreateConfiguration(ushort frameReference)
        {
            configurations[frameReference] = new AxioDeviceConfiguration[0];
            return Done;
        }

        public AxioResult ReadConfiguration(ushort frameReference, out AxioDeviceConfiguration[] configuration)
        {
            if (!configurations.TryGetValue(frameReference, out configuration))
            {
                configuration = new AxioDeviceConfiguration[0];
            }
            return Done;
        }

        public AxioResult WriteConfiguration(ushort frameReference, AxioDeviceConfiguration[] configuration)
        {
            configurations[frameReference] = configuration;
            return Done;
        }

        public AxioResult ActivateConfiguration(ushort frameReference)
        {
            return Done;
        }

        public AxioResult DeactivateConfiguration(ushort frameReference)
        {
            return Done;
        }

        public AxioResult ResetMaster()
        {
            configurations.Clear();
            return Done;
        }
    }
}
