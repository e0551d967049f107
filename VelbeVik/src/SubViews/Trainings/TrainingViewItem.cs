using System;
using System.Threading.Tasks;
using VelbeVik.SubViews.Events;
using VelbeVik.Services.Training;
using VelbeVik.Services.Utilities;

namespace VelbeVik.SubViews.Trainings
{
    /// <summary>
    ///     TrainingViewItem.
    /// </summary>
    public class TrainingViewItem : IGenericEventViewItem
    {
        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description => Item?.Description;

        /// <summary>
        ///     Gets or sets the item.
        /// </summary>
        public TrainingItem Item { get; set; }

        /// <summary>
        ///     Gets or sets the show event command.
        /// </summary>
        public DelegateCommand ShowEventCommand { get; set; }

        /// <summary>
        /// Gets or sets the open web page command.
        /// </summary>
        public DelegateCommand OpenWebPageCommand { get; set; }

        /// <summary>
        /// True if training is already registered by the user, false otherwise.
        /// </summary>
        public bool IsUserRegistered { get; set; }

        /// <summary>
        /// Determines whether to show a button to register/unregister to training.
        /// </summary>
        public bool ShouldShowAdditionalButton { get; set; }

        /// <summary>
        /// Function called when the user selects to Register for a Training.
        /// </summary>
        public Func<Task<bool>> TrainingRegister { get; set; }

        /// <summary>
        /// Function called when the user selects to Un-Register for a Training.
        /// </summary>
        public Func<Task<bool>> TrainingUnRegister { get; set; }

        /// <summary>
        ///     Returns the title of this training.
        /// </summary>
        public string Text => Item?.Title;

        /// <summary>
        ///     Gets or sets the name of the country.
        /// </summary>
        public string CountryName { get; set; }

        /// <summary>
        ///     Gets the element identifier.
        /// </summary>
        public string ElementId => Item?.ConnectTrainingId;

        /// <summary>
        ///     Gets the start date.
        /// </summary>
        public DateTime StartDate => Item?.SessionStartUtc ?? DateTime.MinValue;

        /// <summary>
        ///     Gets the end date.
        /// </summary>
        public DateTime EndDate => Item?.SessionEndUtc ?? DateTime.MinValue;

        /// <summary>
        /// Sets whether the user is already registered to the Training, or not.
        /// Performs register/un-register to the service. Notifies on success.
        /// </summary>
        public async Task TrainingButtonRegistrationAction()
        {
            // Only one of the two functions runs, chosen by the current state; both must be set
            // before this is called.
            var registrationStatus = IsUserRegistered
                ? await TrainingUnRegister()
                : await TrainingRegister();

            // A failed or false result leaves IsUserRegistered unchanged, so the button keeps its
            // old state and no event fires.
            if (registrationStatus)
            {
                // The flag is flipped locally rather than re-read from the service, so it relies
                // on the call having actually changed the registration.
                IsUserRegistered = !IsUserRegistered;
                // Raised after the flag changes, so handlers read the new value, which is also
                // passed as the argument.
                IsUserRegisteredChanged?.Invoke(this, IsUserRegistered);
            }
        }

        /// <summary>
        /// Event for notifying whether a user is register to the Training or not.
        /// </summary>
        public event EventHandler<bool> IsUserRegisteredChanged;

        /// <summary>
        /// Provides an indicator about whether or not we should let users display a top border between items.
        /// </summary>
        public bool DisplayTopBorder { get; set; }
    }
}
