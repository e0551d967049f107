/*
 * Builds parameterized SQL over the price item table, both for searching rows and for filling
 * filter choices. Each query starts from WHERE 1=1 so that any optional condition can be appended
 * as AND ...; values are passed as ? placeholders, in the same order as the args list is filled.
 * The keyword matches ProductId or Description by prefix, while range, group and discount code
 * match exactly. The string-list methods select one column and GROUP BY it, so each distinct value
 * comes back once; the variants without a keyword parameter skip the text search.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.Utilities.DataAccess;

namespace VelbeVik.Services.PriceList
{
    public class PriceListRepository : Repository<PriceItem>
    {
        public PriceListRepository(IUnitOfWork uow) : base(uow)
        {
        }

        /// <summary>
        /// Returns whole rows that match every given filter. Example: keyword AB with ProductGroup
        /// G1 gives WHERE 1=1 AND (ProductId LIKE ? OR Description LIKE ?) AND ProductGroup=?, with
        /// args AB%, AB%, G1. The properties of filterDto are read without a null check, so a
        /// filter object is required, though its values may be empty. A null or empty keyword drops
        /// the text search entirely.
        /// </summary>
        public IEnumerable<PriceItem> GetAll(string keyword, PriceListFilterDto filterDto)
        {
            // The table name is taken from the PriceItem type instead of a literal, so the query
            // follows that type's table mapping.
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            // 1=1 is always true. It lets every later condition begin with AND, whether or not an
            // earlier one was added.
            string query = $"SELECT * FROM {dbContainerName} WHERE 1=1";
            var args = new List<object>();

            // The parenthesis opened here is closed in the next block. Both blocks test the same
            // condition, so they must change together or the SQL becomes unbalanced.
            if (!string.IsNullOrEmpty(keyword))
            {
                query += " AND (ProductId LIKE ?";
                // The trailing % makes LIKE a prefix match. In SQLite, LIKE is case-insensitive
                // for ASCII letters by default, so ab also finds AB100.
                args.Add(keyword + "%");
            }

            if (!string.IsNullOrEmpty(keyword))
            {
                query += " OR Description LIKE ?)";
                args.Add(keyword + "%");
            }

            // The order of these blocks fixes the order of the args entries, which must match the
            // order of the ? marks in the query text.
            if (!string.IsNullOrEmpty(filterDto.ProductRange))
            {
                query += " AND ProductRange=?";
                args.Add(filterDto.ProductRange);
            }

            if (!string.IsNullOrEmpty(filterDto.ProductGroup))
            {
                query += " AND ProductGroup=?";
                args.Add(filterDto.ProductGroup);
            }

            if (!string.IsNullOrEmpty(filterDto.DiscountCode))
            {
                query += " AND DiscountCode=?";
                args.Add(filterDto.DiscountCode);
            }

            // The args array supplies the positional parameters. It holds one value per ? mark:
            // none with no filters, five with a keyword and all three filters.
            return AsyncConnection.GetConnection().Query<PriceItem>(query, args.ToArray());
        }

        /// <summary>
        /// Uses the same filters as GetAll but returns the distinct ProductRange values among the
        /// matching rows. This keeps the offered range choices consistent with the other active
        /// filters and the keyword.
        /// </summary>
        public IEnumerable<string> GetRanges(string keyword, PriceListFilterDto filterDto)
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT ProductRange FROM {dbContainerName} WHERE 1=1";
            var args = new List<object>();

            if (!string.IsNullOrEmpty(keyword))
            {
                query += " AND (ProductId LIKE ?";
                args.Add(keyword + "%");
            }

            if (!string.IsNullOrEmpty(keyword))
            {
                query += " OR Description LIKE ?)";
                args.Add(keyword + "%");
            }

            if (!string.IsNullOrEmpty(filterDto.ProductRange))
            {
                query += " AND ProductRange=?";
                args.Add(filterDto.ProductRange);
            }

            if (!string.IsNullOrEmpty(filterDto.ProductGroup))
            {
                query += " AND ProductGroup=?";
                args.Add(filterDto.ProductGroup);
            }

            if (!string.IsNullOrEmpty(filterDto.DiscountCode))
            {
                query += " AND DiscountCode=?";
                args.Add(filterDto.DiscountCode);
            }

            // GROUP BY collapses the rows to one per distinct ProductRange. Rows whose range is
            // NULL form a single group of their own.
            query += $" GROUP BY ProductRange";

            // Each row is mapped to a PriceItem with only ProductRange filled in; the other
            // properties stay null.
            var priceItemList = AsyncConnection.GetConnection().Query<PriceItem>(query, args.ToArray());

            // A null query result becomes an empty list, so callers never receive null.
            if (priceItemList != null)
            {
                return priceItemList.Select(o => o.ProductRange).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Same as GetRanges, but yields the distinct DiscountCode values among the matching rows.
        /// </summary>
        public IEnumerable<string> GetCodes(string keyword, PriceListFilterDto filterDto)
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT DiscountCode FROM {dbContainerName} WHERE 1=1";
            var args = new List<object>();

            if (!string.IsNullOrEmpty(keyword))
            {
                query += " AND (ProductId LIKE ?";
                args.Add(keyword + "%");
            }

            if (!string.IsNullOrEmpty(keyword))
            {
                query += " OR Description LIKE ?)";
                args.Add(keyword + "%");
            }

            if (!string.IsNullOrEmpty(filterDto.ProductRange))
            {
                query += " AND ProductRange=?";
                args.Add(filterDto.ProductRange);
            }

            if (!string.IsNullOrEmpty(filterDto.ProductGroup))
            {
                query += " AND ProductGroup=?";
                args.Add(filterDto.ProductGroup);
            }

            if (!string.IsNullOrEmpty(filterDto.DiscountCode))
            {
                query += " AND DiscountCode=?";
                args.Add(filterDto.DiscountCode);
            }

            // Gives one result row per distinct discount code.
            query += $" GROUP BY DiscountCode";

            var priceItemList = AsyncConnection.GetConnection().Query<PriceItem>(query, args.ToArray());

            if (priceItemList != null)
            {
                return priceItemList.Select(o => o.DiscountCode).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Same as GetRanges, but yields the distinct ProductGroup values among the matching rows.
        /// </summary>
        public IEnumerable<string> GetGroups(string keyword, PriceListFilterDto filterDto)
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT ProductGroup FROM {dbContainerName} WHERE 1=1";
            var args = new List<object>();

            if (!string.IsNullOrEmpty(keyword))
            {
                query += " AND (ProductId LIKE ?";
                args.Add(keyword + "%");
            }

            if (!string.IsNullOrEmpty(keyword))
            {
                query += " OR Description LIKE ?)";
                args.Add(keyword + "%");
            }

            if (!string.IsNullOrEmpty(filterDto.ProductRange))
            {
                query += " AND ProductRange=?";
                args.Add(filterDto.ProductRange);
            }

            if (!string.IsNullOrEmpty(filterDto.ProductGroup))
            {
                query += " AND ProductGroup=?";
                args.Add(filterDto.ProductGroup);
            }

            if (!string.IsNullOrEmpty(filterDto.DiscountCode))
            {
                query += " AND DiscountCode=?";
                args.Add(filterDto.DiscountCode);
            }

            query += $" GROUP BY ProductGroup";

            var priceItemList = AsyncConnection.GetConnection().Query<PriceItem>(query, args.ToArray());

            if (priceItemList != null)
            {
                return priceItemList.Select(o => o.ProductGroup).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Returns every row. WHERE 1=1 filters nothing here, and no parameters are passed.
        /// </summary>
        public IEnumerable<PriceItem> GetPriceList()
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT * FROM {dbContainerName} WHERE 1=1";

            return AsyncConnection.GetConnection().Query<PriceItem>(query);
        }

        /// <summary>
        /// Looks up a row by exact ProductId and returns null when none matches. If several rows
        /// share the id, the one returned depends on the order in which SQLite yields them.
        /// </summary>
        public PriceItem GetPrice(string productId)
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT * FROM {dbContainerName} WHERE ProductId=?";

            // A null productId is sent as an empty string. It then matches only rows whose
            // ProductId is empty, not rows where the column is NULL.
            var priceItemList = AsyncConnection.GetConnection().Query<PriceItem>(query, productId ?? string.Empty);

            if (priceItemList == null)
            {
                return null;
            }

            return priceItemList.FirstOrDefault();
        }

        /// <summary>
        /// Like GetCodes but without the keyword search, so only the exact filters apply. When
        /// filterDto.DiscountCode is set, the result holds at most that one code.
        /// </summary>
        public IEnumerable<string> GetDiscountCodes(PriceListFilterDto filterDto)
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT DiscountCode  FROM {dbContainerName} WHERE 1=1";
            var args = new List<object>();

            if (!string.IsNullOrEmpty(filterDto.ProductRange))
            {
                query += " AND ProductRange=?";
                args.Add(filterDto.ProductRange);
            }

            if (!string.IsNullOrEmpty(filterDto.ProductGroup))
            {
                query += " AND ProductGroup=?";
                args.Add(filterDto.ProductGroup);
            }

            if (!string.IsNullOrEmpty(filterDto.DiscountCode))
            {
                query += " AND DiscountCode=?";
                args.Add(filterDto.DiscountCode);
            }

            query += $" GROUP BY DiscountCode";

            var priceItemList = AsyncConnection.GetConnection().Query<PriceItem>(query, args.ToArray());

            if (priceItemList != null)
            {
                return priceItemList.Select(o => o.DiscountCode).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Distinct ProductRange values among rows matching the exact filters, with no keyword
        /// search. When filterDto.ProductRange is set, the result holds at most that one range.
        /// </summary>
        public IEnumerable<string> GetProductRanges(PriceListFilterDto filterDto)
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT ProductRange  FROM {dbContainerName} WHERE 1=1";
            var args = new List<object>();

            if (!string.IsNullOrEmpty(filterDto.ProductRange))
            {
                query += " AND ProductRange=?";
                args.Add(filterDto.ProductRange);
            }

            if (!string.IsNullOrEmpty(filterDto.ProductGroup))
            {
                query += " AND ProductGroup=?";
                args.Add(filterDto.ProductGroup);
            }

            if (!string.IsNullOrEmpty(filterDto.DiscountCode))
            {
                query += " AND DiscountCode=?";
                args.Add(filterDto.DiscountCode);
            }

            query += $" GROUP BY ProductRange";

            var priceItemList = AsyncConnection.GetConnection().Query<PriceItem>(query, args.ToArray());

            if (priceItemList != null)
            {
                return priceItemList.Select(o => o.ProductRange).ToList();
            }

            return new List<string>();
        }

        /// <summary>
        /// Distinct ProductGroup values among rows matching the exact filters, with no keyword
        /// search. When filterDto.ProductGroup is set, the result holds at most that one group.
        /// </summary>
        public IEnumerable<string> GetProductGroups(PriceListFilterDto filterDto)
        {
            var dbContainerName = TableInfoRetriever.GetTableName(typeof(PriceItem));
            string query = $"SELECT ProductGroup  FROM {dbContainerName} WHERE 1=1";
            var args = new List<object>();

            if (!string.IsNullOrEmpty(filterDto.ProductRange))
            {
                query += " AND ProductRange=?";
                args.Add(filterDto.ProductRange);
            }

            if (!string.IsNullOrEmpty(filterDto.ProductGroup))
            {
                query += " AND ProductGroup=?";
                args.Add(filterDto.ProductGroup);
            }

            if (!string.IsNullOrEmpty(filterDto.DiscountCode))
            {
                query += " AND DiscountCode=?";
                args.Add(filterDto.DiscountCode);
            }

            query += $" GROUP BY ProductGroup";

            var priceItemList = AsyncConnection.GetConnection().Query<PriceItem>(query, args.ToArray());

            if (priceItemList != null)
            {
                return priceItemList.Select(o => o.ProductGroup).ToList();
            }

            return new List<string>();
        }
    }
}
