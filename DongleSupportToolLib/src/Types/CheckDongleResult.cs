/*
 * Holds the dongle count, the ID and an optional FAC.
 */
namespace DongleSupportToolLib.Types
{
    public struct CheckDongleResult
    {
        public int DongleCount { get; set; }

        public string DongleId { get; set; }

        public ushort? FAC { get; set; }

    }
}
