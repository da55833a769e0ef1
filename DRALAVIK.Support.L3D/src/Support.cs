/*
 * Support specialization whose instances start with a zero-diameter pipe at the origin. The
 * versioned constructor also sets the catalog and the LICAD version.
 */
using DRALAVIK.LICAD;
using DRALAVIK.Support.Classes;
using DRALAVIK.Support.Interface;

namespace DRALAVIK.Support.L3D
{
    internal class Support : DRALAVIK.Support.Classes.Support
    {
        internal Support()
        {
            Pipe = new Pipe(0, Point.Origin, new CoorSys());
        }

        /// <summary>
        /// This constructor runs the default one first, so the default pipe exists as well.
        /// </summary>
        internal Support(string lVersion, DRALAVIK.Support.Classes.Version licadVersion) : this()
        {
            Catalog = Versions.CatalogName4Licad(lVersion);
            ((Support)this).LicadVersionNumber = licadVersion;
        }

    }
}
