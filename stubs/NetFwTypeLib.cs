// Stand-in for the Windows Firewall COM interop types (NetFwTypeLib): types only, so the firewall
// check compiles. COM cannot be activated under Mono, so that check runs on Windows only.
namespace NetFwTypeLib
{
    /// <summary>
    /// The IP version a firewall rule applies to.
    /// </summary>
    public enum NET_FW_IP_VERSION_
    {
        NET_FW_IP_VERSION_ANY = 2
    }

    /// <summary>
    /// The IP protocol a firewall rule applies to.
    /// </summary>
    public enum NET_FW_IP_PROTOCOL_
    {
        NET_FW_IP_PROTOCOL_TCP = 6
    }

    /// <summary>
    /// A firewall profile.
    /// </summary>
    public interface INetFwProfile
    {
        bool FirewallEnabled { get; }
    }

    /// <summary>
    /// The firewall policy of the machine.
    /// </summary>
    public interface INetFwPolicy
    {
        INetFwProfile CurrentProfile { get; }
    }

    /// <summary>
    /// The Windows Firewall manager.
    /// </summary>
    public interface INetFwMgr
    {
        INetFwPolicy LocalPolicy { get; }

        void IsPortAllowed(string imageFileName, NET_FW_IP_VERSION_ ipVersion, int portNumber, string localAddress,
            NET_FW_IP_PROTOCOL_ ipProtocol, out object allowed, out object restricted);
    }
}
