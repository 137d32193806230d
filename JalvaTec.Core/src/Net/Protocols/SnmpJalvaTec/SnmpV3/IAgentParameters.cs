/*
 * Agent settings contract: reports the version, checks validity, prepares a packet and clones
 * itself.
 */
namespace JalvaTec.Core.Net.Protocols.SnmpJalvaTec.SnmpV3
{
    public interface IAgentParameters
    {
        SnmpVersion Version { get; }
        bool Valid();
        void InitializePacket(SnmpPacket packet);
        object Clone();
    }
}
