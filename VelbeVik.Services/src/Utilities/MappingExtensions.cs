/*
 * Provides object-extension Map overloads that all route through one shared static IMapper. It
 * also supplies the Guid and string value converters and the fluent helpers that attach them to a
 * destination member inside a map definition. Mapper is only usable after
 * MappingBootstrapper.InitializeMappings has assigned it. Before that, any overload that reaches
 * the mapper finds it null.
 */
using System;
using System.Linq.Expressions;
using AutoMapper;

namespace VelbeVik.Services.Utilities
{
    //USE THIS OVER DEFAULT PROPERTY MAPPING WHENEVER POSSIBLE TO REDUCE THE TEST SURFACE
    public static class MappingExtensions
    {
        public static IMapper Mapper;

        /// <summary>
        /// Copies MappingBootstrapper.Mapper when this type is first used. If that happens before
        /// InitializeMappings, the copy is null until InitializeMappings assigns Mapper itself,
        /// as it does on every run.
        /// </summary>
        static MappingExtensions()
        {
            Mapper = MappingBootstrapper.Mapper;
        }

        #region "Public Methods"
        /// <summary>
        /// Writes the Guid in the "N" format: 32 hex digits with no hyphens or braces.
        /// </summary>
        public class GuidToStringResolver : IValueConverter<Guid, string>
        {
            public string Convert(Guid source, ResolutionContext context)
            {
                return source.ToString("N");
            }
        }

        /// <summary>
        /// Guid.Parse accepts both that compact form and the hyphenated one. A malformed string
        /// throws FormatException and null throws ArgumentNullException, so the map fails rather
        /// than yielding an empty Guid. The Guid is returned boxed as object.
        /// </summary>
        public class StringToGuidResolver : IValueConverter<string, object>
        {
            public object Convert(string source, ResolutionContext context)
            {
                return Guid.Parse(source);
            }
        }

        public static object Map(this object @this, Type destinationType)
        {
            return Mapper.Map(@this, @this.GetType(), destinationType);
        }

        /// <summary>
        /// Returns default for null input, so a reference type gives null and a value type gives
        /// its zero value.
        /// </summary>
        public static TDestination Map<TDestination>(this object @this)
        {
            if (@this == null)
                return default(TDestination);

            return (TDestination) Map(@this, typeof(TDestination));
        }

        /// <summary>
        /// Uses the compile-time TSource, unlike the overloads above, and has no null check of its
        /// own.
        /// </summary>
        public static TDestination Map<TSource, TDestination>(this TSource @this)
        {
            return Mapper.Map<TSource, TDestination>(@this);
        }

        /// <summary>
        /// Copies into an existing instance and silently does nothing if either side is null.
        /// </summary>
        public static void Map<TSource, TDestination>(this TSource @this, TDestination that)
        {
            if (@this == null || that == null)
                return;

            Mapper.Map(@this, that, typeof(TSource), typeof(TDestination));
        }
        #endregion

        #region "Resolvers For Common Conversions"
        /// <summary>
        /// The converter is attached to destMember only. With no source member given, AutoMapper
        /// feeds it the source member it matches to that destination by name.
        /// </summary>
        public static IMappingExpression<TSource, TDestination> WithStringToGuid<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expr, Expression<Func<TDestination, object>> destMember,
            Expression<Func<TSource, object>> sourceMember)
        {
            return expr.ForMember(destMember, opt=> opt.ConvertUsing(new StringToGuidResolver()));
        }

        public static IMappingExpression<TSource, TDestination> WithGuidToString<TSource, TDestination>(this IMappingExpression<TSource, TDestination> expr, Expression<Func<TDestination, object>> destMember,
            Expression<Func<TSource, object>> sourceMember)
        {
            return expr.ForMember(destMember, opt => opt.ConvertUsing(new GuidToStringResolver()));
        }
        #endregion
    } //class
} //namespace
