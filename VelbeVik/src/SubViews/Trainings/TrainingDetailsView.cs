/*
 * Assembles the scrolling detail page for one training: a menu header, the header tile and an
 * action section. When a view model arrives, key–value rows for language, prerequisites and tags
 * are inserted between the header and the action section. The menu receives the view model, and
 * the header and action section receive the training item. A cleanup event from the view model
 * unsubscribes this view and releases the action section.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelbeVik.Base.GenericView;
using VelbeVik.Controls;
using VelbeVik.Controls.SubSections;
using VelbeVik.Controls.Trainings;
using VelbeVik.Services.Language;
using VelbeVik.Utilities;
using Xamarin.Forms;

namespace VelbeVik.SubViews.Trainings
{
    public class TrainingDetailsView : BindableContextBase<TrainingDetailsViewModel>
    {
        private TrainingActionSection _actionSection;
        private TrainingDetailsHeader _header;
        private TrainingDetailMenu _menuHeader;

        protected override void AddContent()
        {
            _menuHeader = new TrainingDetailMenu();
            _header = new TrainingDetailsHeader();
            _actionSection = new TrainingActionSection();

            ScrollerStackBase.Children.Add(_menuHeader);
            ScrollerStackBase.Children.Add(_header);
            ScrollerStackBase.Children.Add(_actionSection);
        }

        protected override void OnBindingChanged(TrainingDetailsViewModel context)
        {
            // Nothing is bound and no rows are added until the view model carries a training item.
            if (context?.TrainingViewItem == null)
            {
                return;
            }
            
            _header.BindingContext = context.TrainingViewItem;
            _menuHeader.BindingContext = context;
            _actionSection.BindingContext = context.TrainingViewItem;

            context.CleanupEvent += OnCleanupEvent;
            
            var items = new List<EventDetailItem>
            {
                new EventDetailItem
                {
                    LeftText = "Trainings_Language".Localize(),
                    RightText = context.TrainingViewItem.Item.LanguageCode
                },
            };

            // Prerequisites are inserted at the front, so the row order is prerequisites,
            // language, tags; names are joined with a bare comma, for example A,B.
            if (context.Prerequisites != null && context.Prerequisites.Any())
            {
                items.Insert(0, new EventDetailItem
                {
                    LeftText = "Trainings_Prerequisities".Localize(),
                    RightText = string.Join(",", context.Prerequisites)
                });
            }
            
            if (!string.IsNullOrEmpty(context.TrainingViewItem.Item.Tags))
            {
                items.Add(new EventDetailItem
                {
                    LeftText = "Trainings_Tags".Localize(),
                    RightText = context.TrainingViewItem.Item.Tags
                });
            }
            
            ColorItems(items);
        }

        private void OnCleanupEvent(object sender, EventArgs e)
        {
            if (BindingContext is TrainingDetailsViewModel viewModel)
            {
                viewModel.CleanupEvent -= OnCleanupEvent;
            }

            _actionSection?.Cleanup();
        }

        private void ColorItems(IEnumerable<EventDetailItem> itemsToColor)
        {
            var currentColorScheme = false;

            foreach (var item in itemsToColor)
            {
                // The first, third and later odd-numbered rows get the even-row background, and
                // the others keep their default color.
                if (!currentColorScheme)
                {
                    item.ItemColor = Colors.EventEvenListItemBackgroundColor();
                }

                // Inserting before the last child keeps each row after the previous one and ahead
                // of the action section: [menu, header, action] becomes [menu, header, row1,
                // action], and row2 then goes in at index 3.
                ScrollerStackBase.Children.Insert(ScrollerStackBase.Children.Count - 1, item);
                currentColorScheme = !currentColorScheme;
            }
        }
    }
}
