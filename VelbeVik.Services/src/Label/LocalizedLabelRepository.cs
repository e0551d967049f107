/*
 * Reads label text from the Localizations table, getting a connection from AsyncConnection on each
 * call and passing key and language as bound parameters. Lookups by key return a row's Value, or
 * an empty string when nothing matches; the other methods list or count rows in one language.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.Label
{
	public class LocalizedLabelRepository : Repository<LocalizedLabel>, ILocalizedLabelRepository
	{
		public LocalizedLabelRepository(IUnitOfWork unitOfWork) : base(unitOfWork)
		{
		}

		public string GetValueByKey(string key)
		{
			var conn = AsyncConnection.GetConnection();
			string query = "SELECT * FROM Localizations WHERE Key = ?";
			// FirstOrDefault takes the first row if the key matches more than one row, such as one key stored
			// for several languages. Zero rows gives null.
			var row = conn.Query<LocalizedLabel>(query, key).FirstOrDefault();
		
			if( row != null )
			{
				return row.Value;
			}
		
			// An empty string also comes back when a matching row's Value is empty, so callers
			// cannot tell the two apart.
			return string.Empty;
		}

		public string GetValueByKeyAndLanguage(string key, string language)
		{
			var conn = AsyncConnection.GetConnection();
			string query = "SELECT * FROM Localizations WHERE Key = ? AND Language = ?";
			// SingleOrDefault throws if the same key and language pair is stored twice; zero rows
			// give null.
			var row = conn.Query<LocalizedLabel>(query, key, language).SingleOrDefault();

			if (row != null)
			{
				return row.Value;
			}

			return string.Empty;
		}

		public IEnumerable<LocalizedLabel> GetAllInLanguage(string language)
		{
			var conn = AsyncConnection.GetConnection();
			// The table name is taken from the LocalizedLabel type's mapping and built into the
			// SQL text.
			return conn.Query <LocalizedLabel>("SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(LocalizedLabel)) +
			                                       " WHERE Language = ?", language);
		}

		public int CountAllInLanguage(string language)
		{
			var conn = AsyncConnection.GetConnection();
			// COUNT(*) always yields one row, so First() finds it; with no matches Count is 0.
			return conn.Query<CountResult>("SELECT COUNT(*) as Count FROM " + TableInfoRetriever.GetTableName(typeof(LocalizedLabel)) +
			                             " WHERE Language = ?", language).First().Count;
		}
	}
}
