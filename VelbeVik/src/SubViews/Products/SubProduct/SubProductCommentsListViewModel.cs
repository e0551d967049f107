/*
 * Holds the comments passed in on navigation and exposes copies of them to the list view. A
 * parameter that is not an IEnumerable<ProductComment> leaves ViewItems as it was, possibly null.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Services.ProductComments;

namespace VelbeVik.SubViews.Products.SubProduct
{
    /// <summary>
    /// View model for the list of comments.
    /// The comments are passed in on navigation.
    /// </summary>
    public class SubProductCommentsListViewModel : ViewModelBase, INavigable
    {
        public Collection<ProductComment> ViewItems { get; set; }

        private IEnumerable<ProductComment> Comments { get; set; }

        public Task OnNavigatedTo(object parameter)
        {
            if(parameter is IEnumerable<ProductComment> comments)
            {
                Comments = comments;
                AddComments();
            }

            // Everything runs synchronously, so an already completed task is returned.
            return Task.FromResult(true);
        }

        /// <summary>
        /// Populates comments
        /// </summary>
        private void AddComments()
        {
            // A new collection replaces the old one, so a second navigation shows only the second
            // set.
            ViewItems = new Collection<ProductComment>();
            foreach(var comment in Comments)
            {
                // Only Comment, CommentDate and Rating are copied; other members of the new
                // objects keep their defaults.
                ViewItems.Add(new ProductComment { Comment = comment.Comment, CommentDate = comment.CommentDate, Rating = comment.Rating});
            }
        } 
    }
}
