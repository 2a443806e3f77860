/*
 * Finds one wired and one Wi-Fi MAC address for the machine. It looks only at network interfaces
 * that are up. It leaves out loopback and tunnel adapters and any adapter whose description
 * contains "docker" or "virtual" in any case. Interfaces are checked in the order they are
 * enumerated: the first Ethernet or gigabit Ethernet interface fills the wired slot, and the first
 * wireless one fills the Wi-Fi slot. Either slot stays null when nothing matches.
 */
using System.Net.NetworkInformation;

namespace SelmeMex.Common.DeviceProvisioning;

public static class DeviceMacAddressReader
{
    /// <summary>
    /// Reads the current MAC addresses of the local network interfaces. Virtual and loopback adapters are skipped.
    /// </summary>
    public static MacAddresses Read()
    {
        string? ethernetMac = null;
        string? wifiMac = null;

        foreach (var nic in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (nic.OperationalStatus != OperationalStatus.Up)
            {
                continue;
            }

            var type = nic.NetworkInterfaceType;
            if (type == NetworkInterfaceType.Loopback
                || type == NetworkInterfaceType.Tunnel
                || nic.Description.Contains("docker", StringComparison.OrdinalIgnoreCase)
                || nic.Description.Contains("virtual", StringComparison.OrdinalIgnoreCase))
            {
                continue;
            }

            var mac = nic.GetPhysicalAddress()?.ToString();
            if (string.IsNullOrEmpty(mac))
            {
                continue;
            }

            // PhysicalAddress text is plain hex with no separators, so it is split into
            // two-character pairs; for example "001A2B3C4D5E" becomes "00:1A:2B:3C:4D:5E".
            var formatted = string.Join(':', Enumerable.Range(0, mac.Length / 2)
                .Select(i => mac.Substring(i * 2, 2)));

            if (type == NetworkInterfaceType.Wireless80211 && wifiMac is null)
            {
                wifiMac = formatted;
            }
            else if ((type == NetworkInterfaceType.Ethernet || type == NetworkInterfaceType.GigabitEthernet) && ethernetMac is null)
            {
                ethernetMac = formatted;
            }
        }

        return new MacAddresses(ethernetMac, wifiMac);
    }

    public sealed record MacAddresses(string? EthernetMac, string? WifiMac);
}
