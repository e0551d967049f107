using System;
using Autofac.Core;
using System.Collections.Generic;

namespace DRAVEVIO.DRASALIN.Common.Utilities.Resolver
{
	/// <summary>
	/// Wraps container resolution. Resolve throws if T is not registered, while ResolveAll returns
	/// an empty sequence instead.
	/// </summary>
	public interface IResolver
	{
		// Summary:
		//     Resolve an instance of the provided registration within the context.
		// Type parameters:
		//   T:
		//     The type of the component.
		// Parameters:
		//   parameters:
		//     Additional parameters for the component.
		// Returns:
		//     A constructed instance of T.
		T Resolve<T>(params Parameter[] parameters) where T : class;

		// Summary:
		//     Resolve an instance of the provided registration within the context.
		// Parameters:
		//   type:
		//     The type of the instance to resolve.
		//   parameters:
		//     Additional parameters for the component.
		// Returns:
		//     A constructed instance of the given type.
		object Resolve(Type type, params Parameter[] parameters);

		//
		// Summary:
		//     Resolve an enumerable of all available instances of the provided type within
		//     the context.
		// Type parameters:
		//   T:
		//     The type of the component.
		// Returns:
		//     Instance of each available registration in the context, or an empty enumerable
		//     if no registrations are available for that service.
		IEnumerable<T> ResolveAll<T>() where T : class;
		
		// Summary:
		//     Resolve an enumerable of all available instances of the provided type within
		//     the context.
		// Parameters:
		//   type:
		//     The type of the instance to resolve.
		// Returns:
		//     Instance of each available registration in the context, or an empty enumerable
		//     if no registrations are available for that service.
		IEnumerable<object> ResolveAll(Type type);

		/// <summary>
		/// Check this before Resolve when a missing registration should not throw.
		/// </summary>
		bool IsRegistered(Type type);

		bool IsRegistered<T>() where T : class;
	}
}
