/*
 * Describes a version record with a type, a date, a portfolio hash and etag, a client version,
 * change lists, snapshot and labels versions, and per-URL content lengths.
 * VersionItemContentLength compares URL, length and gzip flag together.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.CommunicationModel
{
    public class VersionItem
    {
        public int? Id { get; set; }
        public VersionType VersionTypeId { get; set; }
        public DateTime Date { get; set; }
        public string PortfolioHash { get; set; }
        public string PredefinedPortfolioEtag { get; set; }
        public int? ClientVersionId { get; set; }
        public string[] ChangesForClient { get; set; }
        public string[] ChangesForClientUrls { get; set; } //obsolete
        public int DocumentSnapshotVersion { get; set; }
        public long LabelsVersion { get; set; }
        public List<VersionItemContentLength> ContentLength { get; set; }
    }

    public class VersionItemContentLength : IEquatable<VersionItemContentLength>
    {
        public string Url { get; set; } //full url

        public int Length { get; set; }
        public bool Gzip { get; set; }

        public bool Equals(VersionItemContentLength other)
        {
            if (other == null) return false;
            // Url is compared with string ==, so the match is ordinal and case-sensitive.
            return Url == other.Url && Length == other.Length && Gzip == other.Gzip;
        }

        public override int GetHashCode()
        {
            // The hash joins the three values as text, so equal items hash equally. Url "a1" with
            // Length 0 and Url "a" with Length 10 both give "a10False" and collide, which hashing
            // allows.
            return $"{Url}{Length}{Gzip}".GetHashCode();
        }
    }
}
