/*
 * Builds NavigationElement trees from stored content items. Each lookup opens its own unit of
 * work, loads the content item by key, attaches offline image and logo paths, and fills in one
 * level of children from the content item service, filtered by whether the user's country is China
 * and ordered by sort order, then title. GetForContentKey can also attach a parent chain that
 * leads up to the My Products root, while FillSubItems reloads the children of an existing
 * element.
 */
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ContentItem;
using VelbeVik.Services.Image;
using VelbeVik.Services.Interfaces;
using VelbeVik.Services.Utilities;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using VelbeVik.Services.Base.Repository;

namespace VelbeVik.Services.Navigation
{
	public class NavigationElementService : INavigationElementService
	{
		private readonly IUnitOfWorkFactory _unitOfWorkFactory;
		private readonly IOfflineImagesService _offlineImagesService;
		private readonly IUserCurrentSettings _userCurrentSettings;
		private readonly IContentItemService _contentItemService;

		/// <summary>
		/// Dependencies come from the resolver, so they must be registered before this service is
		/// created.
		/// </summary>
		public NavigationElementService()
		{
			_unitOfWorkFactory = Resolver.Resolve<IUnitOfWorkFactory>();
			_offlineImagesService = Resolver.Resolve<IOfflineImagesService>();
			_userCurrentSettings = Resolver.Resolve<IUserCurrentSettings>();
			_contentItemService = Resolver.Resolve<IContentItemService>();
		}

		/// <summary>
		/// Replaces rather than merges: children added earlier are dropped even if loading yields
		/// none.
		/// </summary>
		public void FillSubItems(NavigationElement navigationElement)
		{
			navigationElement.SubItems.Clear();

			var childNavigationElements = GetChildNavigationElements(navigationElement.ContentItem, navigationElement);

			if (childNavigationElements == null)
				return;

			foreach (var element in childNavigationElements)
			{
				navigationElement.SubItems.Add(element);
			}
		}

		/// <summary>
		/// Returns null for an unknown key; with includeRootPath it also sets Parent to the first
		/// parent chain that reaches the top-level My Products element.
		/// </summary>
		public NavigationElement GetForContentKey(string contentKey, bool includeChildren = true, bool includeRootPath = false)
		{
			using (var uow = _unitOfWorkFactory.Create())
			{
				var contentItemRepository = new ContentItemRepository(uow);

				var contentItem = contentItemRepository.GetBy(contentKey);
				if (contentItem == null)
					return null;

				IEnumerable<NavigationElement> navigationElements = includeChildren ? GetChildNavigationElements(contentItem) : null;

				var localImagePath = _offlineImagesService.GetImagePathFor(contentItem);
				var localLogoPath = _offlineImagesService.GetLogoPathFor(contentItem);

				NavigationElement element = new NavigationElement(contentItem, navigationElements, localImagePath, localLogoPath);

				if (includeRootPath)
				{
					var navigationItemRepository = new NavigationItemRepository(uow);

					// Rows whose ContentKey is this key; each names one parent under which the
					// item is linked.
					var parents = navigationItemRepository.GetParentNavigationItems(contentKey)?.ToList();

					if (parents != null)
						foreach (var parent in parents)
						{
							// Recursive, so each parent first resolves its own chain. An item
							// linked under both a My Products branch and another branch gets the
							// My Products chain; if no chain reaches it, Parent stays null.
							NavigationElement parentElement = GetForContentKey(parent.ParentKey, includeChildren, true);

							if (parentElement != null)
							{
								NavigationElement finalElement = parentElement;
								while (finalElement != null)
								{
									// Climbs until a node has no parent; the chain counts only
									// when that top node's key is MyProductsKey.
									if (finalElement.Parent == null && finalElement.ContentKey == RootElementNames.MyProductsKey)
									{
										element.Parent = parentElement;

										return element;
									}

									finalElement = finalElement.Parent;
								}
							}
						}
				}

				return element;
			}
		}

		private IEnumerable<NavigationElement> GetChildNavigationElements(ContentItem.ContentItem contentItem, NavigationElement parent = null)
		{
			if (contentItem == null)
				return null;
            // The China flag is passed on to the content service, which decides how it changes the
            // set of children.
            var isChina = LocalizationUtil.CompareToString(Countries.CN, _userCurrentSettings.Country);
            var children = _contentItemService.GetNonDocumentChildItems(contentItem.Key, isChina).OrderBy(content => content.SortOrder).ThenBy(content => content.Title);

			if (children == null)
			{
				return null;
			}

			// Lazy: elements are created on enumeration, so enumerating twice builds separate
			// instances; every caller here enumerates it once.
			return children.Select(m => new NavigationElement(m, null, _offlineImagesService.GetImagePathFor(m), _offlineImagesService.GetLogoPathFor(m), parent));
		}

		public NavigationElement Get(string navigationTypeKey)
		{
			using (var uow = _unitOfWorkFactory.Create())
			{
				var contentItemRepository = new ContentItemRepository(uow);

				var contentItem = contentItemRepository.GetBy(navigationTypeKey);
				if (contentItem == null)
					return null;

				var navigationElements = GetChildNavigationElements(contentItem).ToList();

				var localImagePath = _offlineImagesService.GetImagePathFor(contentItem);
				var localLogoPath = _offlineImagesService.GetLogoPathFor(contentItem);

				var
					element = new NavigationElement(contentItem, navigationElements, localImagePath, localLogoPath);
				// Needed because the children were built with no parent and the content
				// constructor doesn't set one.
				foreach (var navigationElement in navigationElements)
					navigationElement.Parent = element;

				return element;
			}
		}

		public NavigationElement Get(NavigationTypeKey navigationTypeKey)
		{
			using (var uow = _unitOfWorkFactory.Create())
			{
				var contentItemRepository = new ContentItemRepository(uow);

				// Only mapped enum values continue; unmapped ones give null and end in a null
				// result.
				var navigationTypeKeyString = navigationTypeKey.ToStringKey();
				if (string.IsNullOrEmpty(navigationTypeKeyString))
					return null;

				var contentItem = contentItemRepository.GetBy(navigationTypeKeyString);
				if (contentItem == null)
					return null;

				var navigationElements = GetChildNavigationElements(contentItem).ToList();

				var localImagePath = _offlineImagesService.GetImagePathFor(contentItem);
				var localLogoPath = _offlineImagesService.GetLogoPathFor(contentItem);

				var
					element = new NavigationElement(contentItem, navigationElements, localImagePath, localLogoPath);
				foreach (var navigationElement in navigationElements)
					navigationElement.Parent = element;

				return element;
			}
		}
	}
}
