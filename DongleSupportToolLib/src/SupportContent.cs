/*
 * Holds the data gathered for one support request.
 */
namespace DongleSupportToolLib
{
    public class SupportContent
    {
        public bool HasInternet { get; set; }

        public string DongleId { get; set; }
        public ushort? FAC { get; set; }
        public string ZipFilePath { get; set; }

        public bool IsDongleLocked
        {
            get
            {
                // A null FAC means unknown and is not treated as locked; only a counter of 0 is.
                return FAC.HasValue && FAC.Value == 0;
            }
        }

        public string RACPath { get; set; }

        public SupportContent()
        {
        }
    }
}
