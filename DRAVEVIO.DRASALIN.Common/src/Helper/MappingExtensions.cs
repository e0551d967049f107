/*
 * Extension methods that send object-to-object mapping through AutoMapper's static Mapper, either
 * into a new destination or onto an existing instance. Other helpers attach Guid and string value
 * converters to a mapping expression and trim a profile's list of source extension methods by
 * reflection.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using AutoMapper;

namespace DRAVEVIO.DRASALIN.Common.Helper
{
    public static class MappingExtensions
    {
        /// <summary>
        /// AutoMapper 8 offers every extension method of Enumerable as a source member, private ones included;
        /// net10.0's private constrained ones (MaxFloat&lt;T&gt;, ...) make it throw, so only the public ones stay.
        /// </summary>
        public static void UsePublicSourceExtensionMethodsOnly(this IProfileExpression cfg)
        {
            // Reads Profile's private list through reflection and edits it in place, so the
            // profile sees the change; the cast assumes cfg is a Profile.
            var methods = (List<MethodInfo>)typeof(Profile).GetField("_sourceExtensionMethods", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(cfg);
            methods.RemoveAll(m => !m.IsPublic);
        }

        public static object Map(this object @this, Type destinationType)
        {
            // The runtime type of @this, not its static type, selects the type map; GetType on a
            // null @this throws.
            return AutoMapper.Mapper.Map(@this, @this.GetType(), destinationType);
        }

        public static TDestination Map<TDestination>(this object @this)
        {
            // A null source returns default, e.g. null for a class or 0 for int, without reaching
            // the overload above.
            return @this == null ? default(TDestination) : (TDestination)@this.Map(typeof(TDestination));
        }

        public static TDestination Map<TSource, TDestination>(this TSource @this)
        {
            // Uses the static TSource rather than the runtime type to find the map.
            return AutoMapper.Mapper.Map<TSource, TDestination>(@this);
        }

        public static void Map<TSource, TDestination>(this TSource @this, TDestination that)
        {
            // If either side is null, the call returns without mapping anything.
            if (@this == null || that == null)
            {
                return;
            }

            // Copies onto the existing destination instance instead of creating a new one.
            AutoMapper.Mapper.Map(@this, that, typeof(TSource), typeof(TDestination));
        }

        public static IMappingExpression<TSource, TDestination> WithStringToGuid<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expr, Expression<Func<TDestination, object>> destMember, Expression<Func<TSource, object>> sourceMember)
        {
            return expr.ForMember(destMember, opt => opt.ConvertUsing(new StringToGuidResolver()));
        }

        public static IMappingExpression<TSource, TDestination> WithGuidToString<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expr, Expression<Func<TDestination, object>> destMember, Expression<Func<TSource, object>> sourceMember)
        {
            return expr.ForMember(destMember, opt => opt.ConvertUsing(new GuidToStringResolver()));
        }

        public class GuidToStringResolver : IValueConverter<Guid, string>
        {
            /// <summary>
            /// The "N" format gives 32 hex digits with no hyphens or braces.
            /// </summary>
            public string Convert(Guid source, ResolutionContext context) => source.ToString("N");
        }

        public class StringToGuidResolver : IValueConverter<string, object>
        {
            /// <summary>
            /// Guid.Parse throws on text that is not a GUID or on null; the Guid is returned as
            /// object to match the converter's declared destination type.
            /// </summary>
            public object Convert(string source, ResolutionContext context) => Guid.Parse(source);
        }
    }
}
