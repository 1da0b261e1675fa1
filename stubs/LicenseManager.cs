// Stand-in for the vendor's licence check, which can't be had here: it refuses every product, always.
using System;

namespace GalvoRix
{
    class LicenseManager
    {
        public static readonly LicenseManager Instance = new LicenseManager();

        public bool ValidateKey(string product)
        {
            return false;
        }
    }

    class LicenseException : Exception
    {
        public LicenseException(string message) : base(message)
        {
        }
    }
}
