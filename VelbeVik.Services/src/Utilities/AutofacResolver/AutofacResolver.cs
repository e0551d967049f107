/*
 * Adapts an Autofac component context to the IResolver interface, forwarding resolution and
 * registration checks to it. Explicit parameters pass straight through to Autofac.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Autofac;
using Autofac.Core;

namespace VelbeVik.Services.Utilities.AutofacResolver
{
    public class AutofacResolver : IResolver
    {
        private readonly IComponentContext _context;

        public AutofacResolver(IComponentContext context)
        {
            _context = context;
        }

        public T Resolve<T>(params Parameter[] parameters) where T : class =>
          _context.Resolve<T>(parameters);

        public object Resolve(Type type, params Parameter[] parameters) =>
            _context.Resolve(type, parameters);

        /// <summary>
        /// This gives a one-element array holding the single instance Resolve returns, not one
        /// entry per registration. An unregistered type makes Autofac throw rather than produce an
        /// empty list.
        /// </summary>
        public IEnumerable<T> ResolveAll<T>() where T : class =>
             new [] { Resolve<T>() };

        public IEnumerable<object> ResolveAll(Type type) =>
            new[] { Resolve(type) };

        public bool IsRegistered(Type type) =>
            _context.IsRegistered(type);

        public bool IsRegistered<T>() where T : class =>
             _context.IsRegistered<T>();
    }
}
