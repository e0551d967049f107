/*
 * Holds the training shown on the detail page, its parsed prerequisites and a command that closes
 * the modal through the navigator. Navigation sets the data, and leaving the view raises a cleanup
 * event that the page listens to.
 */
using System;
using System.Threading.Tasks;
using VelbeVik.Base.GenericViewModel;
using VelbeVik.Navigator;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace VelbeVik.SubViews.Trainings
{
    public class TrainingDetailsViewModel : ViewModelBase, INavigable
    {
        private readonly ITrainingViewItemFactory _trainingViewItemFactory;

        public TrainingDetailsViewModel(INavigator navigator, ITrainingViewItemFactory trainingViewItemFactory)
        {
            _trainingViewItemFactory = trainingViewItemFactory;
            CloseCommand = new DelegateCommand(async () => await navigator.CloseModal());
        }

        public TrainingViewItem TrainingViewItem { get; set; }
        
        public IList<string> Prerequisites { get; set; }

        public DelegateCommand CloseCommand { get; set; }

        public Task OnNavigatedTo(object parameter)
        {
            // The parameter may be a ready view item or a raw training item, which the factory
            // wraps; any other parameter leaves the current item unchanged.
            if (parameter is TrainingViewItem trainingViewItem)
            {
                TrainingViewItem = trainingViewItem;
            }
            else if (parameter is TrainingItem item)
            {
                TrainingViewItem = _trainingViewItemFactory.CreateTrainingViewItem(item);
            }
            
            if (TrainingViewItem != null && !string.IsNullOrEmpty(TrainingViewItem.Item.Prerequisites))
            {
                // Prerequisites arrive as a JSON array of strings; for example, ["A","B"] becomes
                // a two-element list.
                Prerequisites = JsonConvert.DeserializeObject<IList<string>>(TrainingViewItem.Item.Prerequisites);
            }
            
            return Task.FromResult(true);
        }

        public event EventHandler CleanupEvent;
        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            CleanupEvent?.Invoke(this, null);
        }
    }
}
