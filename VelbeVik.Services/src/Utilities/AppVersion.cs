/*
 * Parses a "major.minor" version string into two integers and compares versions by the major
 * number alone.
 */
using System;

namespace VelbeVik.Services.Utilities
{
    public struct AppVersion
    {
        public AppVersion(string versionText)
        {
            // Null, empty or dotless text gives 0.0. Parts after the second are ignored, and a
            // part that fails to parse becomes 0, so "3.2.1" gives 3.2 and "x.7" gives 0.7.
            if (string.IsNullOrEmpty(versionText))
            {
                Major = 0;
                Minor = 0;
                return;
            }
            var parts = versionText.Split('.');
            if (parts.Length < 2)
            {
                Major = 0;
                Minor = 0;
                return;
            }

            int.TryParse(parts[0], out var major);
            int.TryParse(parts[1], out var minor);
            Major = major;
            Minor = minor;
        }
        public int Major { get; }
        public int Minor { get; }
        /// <summary>
        /// Every comparison and equality operator looks only at Major, so 3.1 == 3.9 is true and
        /// 2.9 &lt; 3.0 is true.
        /// </summary>
        public static bool operator >=(AppVersion v1, AppVersion v2) { return v1.Major >= v2.Major; }
        public static bool operator <=(AppVersion v1, AppVersion v2) { return v1.Major <= v2.Major; }
        public static bool operator >(AppVersion v1, AppVersion v2) { return v1.Major > v2.Major; }
        public static bool operator <(AppVersion v1, AppVersion v2) { return v1.Major < v2.Major; }
        public static bool operator ==(AppVersion v1, AppVersion v2) { return v1.Major == v2.Major; }
        public static bool operator !=(AppVersion v1, AppVersion v2) { return v1.Major != v2.Major; }
        /// <summary>
        /// Produces the same "major.minor" form the constructor reads, so a stored value parses
        /// back to equal numbers.
        /// </summary>
        public override string ToString() { return $"{Major}.{Minor}"; }
        public bool Equals(AppVersion other) { return Major == other.Major; }
        public override bool Equals(object obj)
        {
            if (obj == null) return false;
            if (obj is AppVersion)
            {
                AppVersion v = (AppVersion)obj;
                return Equals(v);
            }
            return false;
        }
        /// <summary>
        /// Hashes on Major to agree with Equals, which ignores Minor.
        /// </summary>
        public override int GetHashCode() { return Major; }
    }
}
