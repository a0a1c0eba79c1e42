// Stand-in for the CodeMeter runtime and its dongles, which these machines lack.
// The plugged dongles are read at each call from CODEMETER_BOXES: entries "mask-serial" or
// "mask-serial:fac" separated by ";". ":fac" means the box holds a licence of firm code 102329
// with that firm access counter; without it the box holds none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CodeMeter
{
    /// <summary>
    /// Which CodeMeter subsystem an access goes to.
    /// </summary>
    public enum CmAccessOption
    {
        DefaultAccess,
        CM_ACCESS_LOCALONLY
    }

    /// <summary>
    /// How boxes are listed.
    /// </summary>
    public enum CmGetBoxesOption
    {
        CM_GBX_FIRST
    }

    /// <summary>
    /// Which entries of a box are listed.
    /// </summary>
    public enum CmGetBoxContentsOption
    {
        CM_GBC_LICENSE
    }

    /// <summary>
    /// What a remote context file holds.
    /// </summary>
    public enum CmGetContextFileOption
    {
        DefaultContext
    }

    /// <summary>
    /// The error of the last call.
    /// </summary>
    public enum CmErrorCode
    {
        CMERROR_NO_ERROR,
        CMERROR_DONGLE_NOT_FOUND
    }

    /// <summary>
    /// A plugged box; Licence is the firm access counter of its licence, null without one.
    /// </summary>
    public class CmBoxInfo
    {
        public ushort BoxMask { get; set; }
        public uint SerialNumber { get; set; }
        internal ushort? Licence { get; set; }
    }

    /// <summary>
    /// A licence entry of a box.
    /// </summary>
    public class CmBoxEntry
    {
        public ushort FirmAccessCounter { get; set; }
    }

    /// <summary>
    /// What CmAccess opens: the subsystem, or a firm code in a box.
    /// </summary>
    public class CmAccess
    {
        /// <summary>
        /// How the access is made.
        /// </summary>
        [Flags]
        public enum Option
        {
            CM_ACCESS_LOCAL = 1,
            CM_ACCESS_ENABLEFAC = 2,
            StationShare = 4
        }

        public Option Ctrl { get; set; }
        public uint FirmCode { get; set; }
        public CmBoxInfo BoxInfo { get; set; }
    }

    /// <summary>
    /// What CmAccess2 opens: a firm code and product code in any box.
    /// </summary>
    public class CmAccess2
    {
        public CmAccess.Option Ctrl { get; set; }
        public uint FirmCode { get; set; }
        public uint ProductCode { get; set; }
    }

    /// <summary>
    /// An open handle: to the subsystem, or to the licence in Box.
    /// </summary>
    public class HCMSysEntry
    {
        internal CmBoxInfo Box { get; set; }
    }

    /// <summary>
    /// The CodeMeter calls, answered from CODEMETER_BOXES.
    /// </summary>
    public class Api
    {
        private const uint LICENSED_FIRM_CODE = 102329;

        private CmErrorCode _lastErrorCode;
        private string _lastErrorText = "";

        public HCMSysEntry CmAccess(CmAccessOption option, CmAccess access)
        {
            return Open(access.FirmCode, access.BoxInfo);
        }

        public HCMSysEntry CmAccess2(CmAccessOption option, CmAccess2 access)
        {
            return Open(access.FirmCode, null);
        }

        public CmBoxInfo[] CmGetBoxes(HCMSysEntry handle, CmGetBoxesOption option)
        {
            var boxes = PluggedBoxes();
            _lastErrorCode = boxes.Length == 0 ? CmErrorCode.CMERROR_DONGLE_NOT_FOUND : CmErrorCode.CMERROR_NO_ERROR;
            return boxes;
        }

        public CmBoxEntry[] CmGetBoxContents(HCMSysEntry handle, CmGetBoxContentsOption option, uint firmCode, CmBoxInfo boxInfo)
        {
            return PluggedBoxes()
                .Where(b => IsSameBox(b, boxInfo) && HoldsLicence(b, firmCode))
                .Select(b => new CmBoxEntry { FirmAccessCounter = b.Licence.Value })
                .ToArray();
        }

        /// <summary>
        /// Writes a licence update request for the handle's box to the given file.
        /// </summary>
        public bool CmGetRemoteContext(HCMSysEntry handle, string fileName, CmGetContextFileOption option, uint[] firmCodes)
        {
            try
            {
                File.WriteAllText(fileName, String.Format("Remote activation context\r\nBox: {0}-{1}\r\nFirm codes: {2}\r\nFirm access counter: {3}\r\n",
                    handle.Box.BoxMask, handle.Box.SerialNumber, String.Join(",", firmCodes), handle.Box.Licence));
                return true;
            }
            catch (Exception e)
            {
                _lastErrorText = e.Message;
                return false;
            }
        }

        public void CmRelease(HCMSysEntry handle)
        {
        }

        public CmErrorCode CmGetLastErrorCode()
        {
            return _lastErrorCode;
        }

        public string CmGetLastErrorText()
        {
            return _lastErrorText;
        }

        private static HCMSysEntry Open(uint firmCode, CmBoxInfo boxInfo)
        {
            if (firmCode == 0)
            {
                return new HCMSysEntry();
            }
            var box = PluggedBoxes().FirstOrDefault(b => (boxInfo == null || IsSameBox(b, boxInfo)) && HoldsLicence(b, firmCode));
            return box == null ? null : new HCMSysEntry { Box = box };
        }

        private static bool IsSameBox(CmBoxInfo box, CmBoxInfo other)
        {
            return box.BoxMask == other.BoxMask && box.SerialNumber == other.SerialNumber;
        }

        private static bool HoldsLicence(CmBoxInfo box, uint firmCode)
        {
            return firmCode == LICENSED_FIRM_CODE && box.Licence.HasValue;
        }

        private static CmBoxInfo[] PluggedBoxes()
        {
            var boxes = new List<CmBoxInfo>();
            var entries = (Environment.GetEnvironmentVariable("CODEMETER_BOXES") ?? "").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var entry in entries)
            {
                var parts = entry.Split(':');
                var id = parts[0].Split('-');
                boxes.Add(new CmBoxInfo
                {
                    BoxMask = UInt16.Parse(id[0]),
                    SerialNumber = UInt32.Parse(id[1]),
                    Licence = parts.Length > 1 ? UInt16.Parse(parts[1]) : (ushort?) null
                });
            }
            return boxes.ToArray();
        }
    }
}
