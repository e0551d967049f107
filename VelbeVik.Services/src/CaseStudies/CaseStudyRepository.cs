/*
 * Reads case study rows, optionally narrowed by the fields of a CaseStudyFilterDto, with a
 * synchronous query on the unit's connection.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using SQLite;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.CaseStudies
{
    public class CaseStudyRepository : Repository<CaseStudy>
    {
        public CaseStudyRepository(IUnitOfWork uow) : base(uow)
        {
        }

        public IEnumerable<CaseStudy> GetAll(CaseStudyFilterDto filterDto)
        {
            // WHERE 1=1 lets every filter append its own AND clause. With Industry "Energy" and
            // Year "2019", the text ends "WHERE 1=1 AND Industry=? AND Year=?" and the arguments
            // are ["Energy", "2019"], added in the same order as the placeholders.
            string getAllQuery = "SELECT * FROM " + TableInfoRetriever.GetTableName(typeof(CaseStudy)) + " WHERE 1=1";
            var queryArgs = new List<object>();
            // filterDto must not be null; null or empty fields are skipped.
            if (!string.IsNullOrEmpty(filterDto.Industry))
            {
                getAllQuery += " AND Industry=?";
                queryArgs.Add(filterDto.Industry);
            }
            if (!string.IsNullOrEmpty(filterDto.Country))
            {
                getAllQuery += " AND Country=?";
                queryArgs.Add(filterDto.Country);
            }
            if (!string.IsNullOrEmpty(filterDto.Year))
            {
                getAllQuery += " AND Year=?";
                queryArgs.Add(filterDto.Year);
            }
            if (!string.IsNullOrEmpty(filterDto.IsDigitalSolutions))
            {
                getAllQuery += AddSubqueryIsDigitalSolutions(filterDto.IsDigitalSolutions);
            }

            return AsyncConnection.GetConnection().Query<CaseStudy>(getAllQuery, queryArgs.ToArray());
        }

        /// <summary>
        /// Returns a literal condition with no parameter; any value other than "Yes" and "No" gives
        /// an empty string.
        /// </summary>
        private string AddSubqueryIsDigitalSolutions(string isDigitalSolutions)
        {
            switch (isDigitalSolutions)
            {
                case "Yes":
                    return " AND IsDigitalSolution=1";
                case "No":
                    return " AND IsDigitalSolution=0";
                default:
                    return String.Empty;
            }
        }
    }
}
