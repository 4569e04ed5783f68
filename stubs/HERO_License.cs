// Stand-in for the outside HERO_License library (the software licence check), written from this
// project's callers. It grants nothing: GetFlag is false for every flag and every key, and there is
// no way to set a flag.
namespace HERO_License.SoftwareLicenses
{
    public enum E_TintWiseLabLicenseFlags
    {
        Tintometro,
        eVTWLLicenseFlagBarcode,
        cbe_TintWiseLabLicenseFlags_Barcode,
        EnableProTintWiseLab,
        FORMULA_BARCODE,
        FORMULA_COLOR
    }

    public class TintWiseLabLicense
    {
        public TintWiseLabLicense(byte[] key)
        {
        }

        public bool GetFlag(E_TintWiseLabLicenseFlags flag)
        {
            return false;
        }
    }
}
