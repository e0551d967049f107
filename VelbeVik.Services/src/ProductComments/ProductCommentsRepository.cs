/*
 * Reads the comments stored for one product from the SQLite ProductComments table.
 */
using System;
using System.Collections.Generic;
using VelbeVik.Services.Base.Repository;
using VelbeVik.Services.Base.UnitOfWork;

namespace VelbeVik.Services.ProductComments
{
    public class ProductCommentsRepository : Repository<ProductComment>
    {
        public ProductCommentsRepository(IUnitOfWork uow)
            : base(uow)
        {
        }

        public List<ProductComment> GetAll(string productId)
        {
            try
            {
                // The table name is the class name plus s, giving ProductComments. The column name
                // follows the ProductId property through nameof.
                var query = $"SELECT * FROM {nameof(ProductComment)}s WHERE {nameof(ProductComment.ProductId)} = ?";

                // A null productId is sent as an empty string.
                return AsyncConnection.GetConnection().Query<ProductComment>(query, productId ?? string.Empty);
            }
            catch (Exception e)
            {
                // The exception is printed to the console, and the bare throw rethrows it with its
                // original stack trace.
                Console.WriteLine(e);
                throw;
            }
        }
    }
}
