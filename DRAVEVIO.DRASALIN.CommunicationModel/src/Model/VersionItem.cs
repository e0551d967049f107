/*
 * Describes one content version: type, date, portfolio hash and etag, client-side id, change lists
 * with URLs, snapshot and label versions, and content lengths per URL.
 */
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace DRAVEVIO.DRASALIN.CommunicationModel.Model
{
	[ExcludeFromCodeCoverage]
	public class VersionItem
	{
		public Nullable<int> Id { get; set; }
		public VersionType VersionTypeId { get; set; }
		public DateTime Date { get; set; }

		public string PortfolioHash { get; set; }

		public string PredefinedPortfolioEtag { get; set; }

		/// <summary>
		/// This is the ID that the client uses to reference this version.
		/// </summary>
		public Nullable<int> ClientVersionId { get; set; }
		public string[] ChangesForClient { get; set; }
		public string[] ChangesForClientUrls { get; set; }

		public int DocumentSnapshotVersion { get; set; }
		public long LabelsVersion { get; set; }

		public List<VersionItemContentLength> ContentLength { get; set; }
	}

	/// <summary>
	/// Compares content-length entries by value; GetHashCode agrees with Equals, so equal entries
	/// land in the same hash bucket.
	/// </summary>
	public class VersionItemContentLength : IEquatable<VersionItemContentLength>
	{
		public string Url { get; set; }
		public int Length { get; set; }
		public bool Gzip { get; set; }

		public bool Equals(VersionItemContentLength other)
		{
			if (other == null)
				return false;

			// Url uses ordinal string comparison, so case matters.
			return Url == other.Url && Length == other.Length && Gzip == other.Gzip;
		}

		/// <summary>
		/// Hashes the concatenated text, so Url a1 with Length 0 and Url a with Length 10 both give
		/// a10False and share a hash, while Equals still tells them apart.
		/// </summary>
		public override int GetHashCode() => $"{Url}{Length}{Gzip}".GetHashCode();
	}
}
