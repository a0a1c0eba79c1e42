// Stand-in for the Windows Firewall COM interop types (NetFwTypeLib): types only, so the firewall
// check compiles. COM cannot be activated under Mono, so that check runs on Windows only.
namespace NetFwTypeLib
{
    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_ANY = 2
    }

    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6
    }

    public interface INetFwProfile
    {
        bool FirewallEnabled { get; }
    }

    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }

        void IsPortAllowed(string imageFileName, NET_FW_IP_VERSION_ ipVersion, int portNumber, string localAddress,
            NET_FW_IP_PROTOCOL_ ipProtocol, out object allowed, out object restricted);
    }
}
