/*
 * A three-number version (major, minor, build) with value equality and ordering operators; Support
 * compares LicadVersionNumber against such values to decide whether nuts are added.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace DRALAVIK.Support.Classes
{
    public class Version
    {

        public int major;
        public int minor;
        public int build;

        public Version()
        {
            major = 0;
            minor = 0;
            build = 0;
        }

        public Version(int major, int minor, int build)
        {
            this.major = major;
            this.minor = minor;
            this.build = build;
        }

        public Version(int major, int minor)
        {
            this.major = major;
            this.minor = minor;
            build = 0;
        }

        public Version(int major)
        {
            this.major = major;
            minor = 0;
            build = 0;
        }

        public Version(string version)
        {
            // Only the first run of dot-separated digits counts, so the server's "V 10.2" gives 10.2.
            var v= (version == null ? null : Regex.Match(version, @"\d+(\.\d+)*").Value)?.Split('.').Select(s => Convert.ToInt32(s)).ToArray()??Array.Empty<int>();
            major = v.Length > 0 ? v[0] : 0;
            minor = 1 < v.Length ? v[1] : 0;
            build = 3 < v.Length ? v[3] : 0;
        }

        public override string ToString()
        {
            return $"{major}.{minor}.0.{build}";
        }

        public override bool Equals(object obj)
        {
            if (obj == null || GetType() != obj.GetType())
                return false;
            var v = (Version) obj;

            return Equals(v);
        }

        public override int GetHashCode()
        {
            return 100000 * major + 1000 * minor + build;
        }

        private bool Equals(Version v)
        {
            return major == v.major && minor == v.minor && build == v.build;
        }

        /// <summary>
        /// Compares major, then minor, then build, and equal versions are not less; both operands
        /// must be non-null.
        /// </summary>
        public static bool operator <(Version v1, Version v2)
        {
            if (v1.major < v2.major) return true;
            if (v1.major > v2.major) return false;
            if (v1.minor < v2.minor) return true;
            if (v1.minor > v2.minor) return false;
            if (v1.build < v2.build) return true;
            if (v1.build > v2.build) return false;
            return false;
        }

        public static bool operator >(Version v1, Version v2)
        {
            // Greater means neither equal nor less.
            return !v1.Equals(v2) && !(v1 < v2);
        }

        public static bool operator <=(Version v1, Version v2)
        {
            return v1.Equals(v2) || v1 < v2;
        }

        public static bool operator >=(Version v1, Version v2)
        {
            return v1.Equals(v2) || v1 > v2;
        }
    }
}
