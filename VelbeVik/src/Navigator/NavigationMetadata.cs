/*
 * Pairs a view type with its view model type; both are fixed at construction.
 */
using System;

namespace VelbeVik.Navigator
{
	public class NavigationMetadata
	{
		public NavigationMetadata(Type viewType, Type viewModelType)
		{
			ViewType = viewType;
			ViewModelType = viewModelType;
		}

		public Type ViewType { get; }
		public Type ViewModelType { get; }
	}
}
