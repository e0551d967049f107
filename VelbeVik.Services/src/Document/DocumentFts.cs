/*
 * Row type for the DocumentsFts table; both constructors defer to FtsEntityBase<int>, the second
 * passing a source id and text.
 */
using VelbeVik.Services.Base.Fts;
using SQLite;

namespace VelbeVik.Services.Document
{
	[Table("DocumentsFts")]
	public class DocumentFts : FtsEntityBase<int>
	{
		public DocumentFts()
		{
		}

		public DocumentFts( int sourceId, string content ) : base( sourceId, content )
		{
		}
	}
}
