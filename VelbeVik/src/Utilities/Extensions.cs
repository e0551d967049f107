using SkiaSharp;
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using VelbeVik.Utilities.Layout;

namespace VelbeVik.Utilities
{
    public static class Extensions
    {
        /// <summary>
        /// Binds the label's text to the given path of its binding context.
        /// </summary>
        public static Label Bind(this Label label, string path)
        {
            label.SetBinding(Label.TextProperty, path);
            return label;
        }

        /// <summary>
        /// Uses the layout helper only on the first load; later passes call Layout directly.
        /// </summary>
        public static void GoodLayout(this VisualElement element, Rectangle rect, bool initialLoad = false)
        {
            if (initialLoad)
            {
                LayoutHelper.LayoutTo(element, rect);
            }
            else
            {
                element.Layout(rect);
            }
        }

        /// <summary>
        /// Raises PropertyChanged for a lambda like () =&gt; Name. It fires only when the member is
        /// read from a constant or closure target, whose value becomes the sender; any other shape
        /// does nothing.
        /// </summary>
        public static void Raise<T>(this PropertyChangedEventHandler handler, Expression<Func<T>> propertyExpression)
        {
            if (handler != null)
            {
                var body = propertyExpression.Body as MemberExpression;

                if (body != null)
                {
                    var constExpression = body.Expression as ConstantExpression;
                    if (constExpression != null)
                    {
                        handler(constExpression.Value, new PropertyChangedEventArgs(body.Member.Name));
                    }
                }
            }
        }
        
        /// <summary>
        /// Replaces the text inside of a string before returning the result
        /// Case insensitive version of Replace.
        /// </summary>
        /// <param name="str">The input string that needs to be modified</param>
        /// <param name="findMe">The string to search for</param>
        /// <param name="newValue">The new value that will will replace findMe where found</param>
        /// <returns>The input string, but with all instances of FindMe replaced with newValue</returns>
        public static string ReplaceCaseInsensitive(this string str, string findMe, string newValue)
        {
            // "$" followed by digits in newValue is doubled to "$$", so text like "$1" is inserted
            // literally and not read as a group reference.
            return Regex.Replace(str, Regex.Escape(findMe), Regex.Replace(newValue, @"\$[0-9]+", @"$$$0"), RegexOptions.IgnoreCase);
        }
    }
}
