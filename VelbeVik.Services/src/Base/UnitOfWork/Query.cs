using System;
using System.Linq;

namespace VelbeVik.Services.Base.UnitOfWork
{
    public class Query : IQuery
    {
        private readonly string _queryText;

        public Query(string text)
        {
            _queryText = text;
        }

        /// <summary>
        /// Splits the script on ';' and drops empty and whitespace-only pieces. A ';' inside a
        /// string literal would also split.
        /// </summary>
        public string[] GetSingleQueries()
        {
            return _queryText.Split(';').Where(m => !string.IsNullOrWhiteSpace(m)).ToArray();
        }

    }
}
