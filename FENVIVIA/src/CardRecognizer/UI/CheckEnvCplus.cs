/*
 * Asks Windows Installer, through MsiQueryProductState in msi.dll, for the install state of
 * product codes. GetProcuct passes any code straight through. Each HaveInstallVc method instead
 * tries two fixed codes in turn and returns true as soon as one reports INSTALLSTATE_DEFAULT. The
 * class keeps no state, so its calls can be made in any order.
 */
using System.Runtime.InteropServices;

namespace FENVIVIA.CardRecognizer.UI
{
    /// <summary>
    /// 检查vc++ 运行环境
    /// </summary>
    public class CheckEnvCplus
    {
        /// <summary>
        /// Values match the native integer results by number, so the P/Invoke return converts
        /// straight into this enum.
        /// </summary>
        public enum INSTALLSTATE
        {
            INSTALLSTATE_NOTUSED = -7,
            INSTALLSTATE_BADCONFIG = -6,
            INSTALLSTATE_INCOMPLETE = -5,
            INSTALLSTATE_SOURCEABSENT = -4,
            INSTALLSTATE_MOREDATA = -3,
            INSTALLSTATE_INVALIDARG = -2,
            INSTALLSTATE_UNKNOWN = -1,
            INSTALLSTATE_BROKEN = 0,
            INSTALLSTATE_ADVERTISED = 1,
            INSTALLSTATE_REMOVED = 1,
            INSTALLSTATE_ABSENT = 2,
            INSTALLSTATE_LOCAL = 3,
            INSTALLSTATE_SOURCE = 4,
            INSTALLSTATE_DEFAULT = 5,
        }
        /// <summary>
        /// No CharSet is set, so the product string is marshalled as ANSI; it is passed as a braced
        /// GUID string, as in the methods below.
        /// </summary>
        [DllImport("msi.dll", EntryPoint = "MsiQueryProductState")]
        static extern INSTALLSTATE MsiQueryProductState(string product);

        /// <summary>
        /// Returns the raw state, so a caller can tell INSTALLSTATE_UNKNOWN (-1) from
        /// INSTALLSTATE_ABSENT (2) instead of getting only yes or no.
        /// </summary>
        public static INSTALLSTATE GetProcuct(string product)
        {
            INSTALLSTATE ste = MsiQueryProductState(product);
            return ste;
        }
        /// <summary>
        /// 查询是否安装VC2013运行环境
        /// </summary>
        public static bool HaveInstallVc2013()
        {
            string vc11UpdateCode = "{929FBD26-9020-399B-9A7A-751D61F0B942}";
            INSTALLSTATE State = MsiQueryProductState(vc11UpdateCode);
            // Only INSTALLSTATE_DEFAULT (5) counts as installed; any other value, such as ABSENT
            // (2), falls through to the second code.
            if (State == INSTALLSTATE.INSTALLSTATE_DEFAULT)
            {
                return true;
            }
            string vcCode = "{A749D8E6-B613-3BE3-8F5F-045C84EBA29B}";
            State = MsiQueryProductState(vcCode);
            if (State == INSTALLSTATE.INSTALLSTATE_DEFAULT)
            {
                return true;
            }
            // Reached only when neither code reported DEFAULT.
            return false;
        }

        /// <summary>
        /// 查询是否安装VC2015运行环境
        /// </summary>
        public static bool HaveInstallVc2015()
        {
            string vc15UpdateCode = "{BC958BD2-5DAC-3862-BB1A-C1BE0790438D}";
            INSTALLSTATE State = MsiQueryProductState(vc15UpdateCode);
            // Same two-code check as HaveInstallVc2013, with different product codes.
            if (State == INSTALLSTATE.INSTALLSTATE_DEFAULT)
            {
                return true;
            }
            string vcCode = "{0D3E9E15-DE7A-300B-96F1-B4AF12B96488}";
            State = MsiQueryProductState(vcCode);
            if (State == INSTALLSTATE.INSTALLSTATE_DEFAULT)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 查询是否安装VC2017运行环境
        /// </summary>
        public static bool HaveInstallVc2017()
        {
            string vc15UpdateCode = "{C99E2ADC-0347-336E-A603-F1992B09D582}";
            INSTALLSTATE State = MsiQueryProductState(vc15UpdateCode);
            // Same two-code check again, with its own pair of product codes.
            if (State == INSTALLSTATE.INSTALLSTATE_DEFAULT)
            {
                return true;
            }
            string vcCode = "{2CD849A7-86A1-34A6-B8F9-D72F5B21A9AE}";
            State = MsiQueryProductState(vcCode);
            if (State == INSTALLSTATE.INSTALLSTATE_DEFAULT)
            {
                return true;
            }
            return false;
        }
    }
}
