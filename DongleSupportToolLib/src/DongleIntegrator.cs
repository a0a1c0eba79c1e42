/*
 * Reads dongle data through the CodeMeter API on the local machine. Each method opens its own
 * access handle, queries it and releases it before returning, so no handle or state is shared
 * between calls. GetDongleId builds an ID from the first listed box, TryGetBoxListing returns the
 * whole box listing, and TryGetDongleFAC reads the access counter from the first license entry of
 * a given box.
 */
namespace DongleSupportToolLib
{
    public static class DongleIntegrator
    {
        public static bool GetDongleId(out string dongleId)
        {
            bool retVal = false;

            dongleId = null;

            var cmApi = new CodeMeter.Api();
            CodeMeter.CmAccess cmAccess = new CodeMeter.CmAccess();
            cmAccess.Ctrl = CodeMeter.CmAccess.Option.CM_ACCESS_LOCAL;

            CodeMeter.HCMSysEntry cmHandle;
            // A null handle means the local subsystem could not be opened; the loop is then
            // skipped and the method returns false with dongleId still null.
            cmHandle = cmApi.CmAccess(CodeMeter.CmAccessOption.CM_ACCESS_LOCALONLY, cmAccess);

            // The body runs at most once, since every pass either breaks or sets cmHandle to null.
            while (null != cmHandle)
            {
                CodeMeter.CmBoxInfo[] boxInfos = cmApi.CmGetBoxes(cmHandle, CodeMeter.CmGetBoxesOption.CM_GBX_FIRST);
                // An empty listing releases the handle and returns false with dongleId still null.
                if (0 == boxInfos.Length)
                {
                    cmApi.CmRelease(cmHandle);
                    break;
                }

                // Appending to null gives only the new text, so BoxMask 3 and SerialNumber 12345
                // give "3-12345"; any further boxes are ignored.
                dongleId += boxInfos[0].BoxMask + "-" + boxInfos[0].SerialNumber;
                retVal = true;

                cmApi.CmRelease(cmHandle);

                cmHandle = null;
            }

            return retVal;
        }

        public static bool TryGetDongleFAC(CodeMeter.CmBoxInfo boxInfo, out ushort fac)
        {
            var cmApi = new CodeMeter.Api();
            fac = 0;

            CodeMeter.HCMSysEntry cmHandle;
            uint nFirmCode = 102329;
            CodeMeter.CmAccess cmAccess = new CodeMeter.CmAccess() {
                Ctrl = CodeMeter.CmAccess.Option.CM_ACCESS_ENABLEFAC | CodeMeter.CmAccess.Option.CM_ACCESS_LOCAL,
                FirmCode = nFirmCode,
                BoxInfo = boxInfo
            };

            cmHandle = cmApi.CmAccess(CodeMeter.CmAccessOption.CM_ACCESS_LOCALONLY, cmAccess);

            // Both branches inside return, so the body runs at most once; a null handle gives
            // false with fac left at 0.
            while (null != cmHandle)
            {
                // Only license entries for this firm code in the given box are listed.
                CodeMeter.CmBoxEntry[] boxEntries = cmApi.CmGetBoxContents(
                    cmHandle, CodeMeter.CmGetBoxContentsOption.CM_GBC_LICENSE, nFirmCode, boxInfo);

                if (0 == boxEntries.Length)
                {
                    cmApi.CmRelease(cmHandle);
                    return false;
                }

                // Only the first entry's counter is reported.
                fac = boxEntries[0].FirmAccessCounter;

                cmApi.CmRelease(cmHandle);
                return true;
            }

            return false;
        }


        /// <summary>
        /// Returns false and leaves boxInfos null when the subsystem cannot be opened; an opened
        /// handle is released again on every path.
        /// </summary>
        public static bool TryGetBoxListing(CodeMeter.CmAccessOption subsystem, out CodeMeter.CmBoxInfo[] boxInfos)
        {
            var cmApi = new CodeMeter.Api();
            CodeMeter.HCMSysEntry cmHandle = null;
            boxInfos = null;

            CodeMeter.CmAccess cmAccess = new CodeMeter.CmAccess();
            cmAccess.Ctrl = CodeMeter.CmAccess.Option.CM_ACCESS_LOCAL;

            cmHandle = cmApi.CmAccess(subsystem, cmAccess);

            if (null == cmHandle)
            {
                return false;
            }

            boxInfos = cmApi.CmGetBoxes(cmHandle, CodeMeter.CmGetBoxesOption.CM_GBX_FIRST);

            // An empty listing returns false with the empty array left in boxInfos, whatever the
            // last error code is.
            if (0 == boxInfos.Length)
            {
                var errorCode = cmApi.CmGetLastErrorCode();
                if (CodeMeter.CmErrorCode.CMERROR_DONGLE_NOT_FOUND != errorCode)
                {
                    cmApi.CmRelease(cmHandle);
                    return false;
                }

                cmApi.CmRelease(cmHandle);
                return false;
            }

            cmApi.CmRelease(cmHandle);
            return true;
        }

    }
}
