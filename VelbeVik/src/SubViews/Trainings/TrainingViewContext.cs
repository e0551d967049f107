/*
 * Holds what a trainings view binds to: the authentication manager, the list of training items and
 * two commands. The constructor wires GoToMyProfileCommand, while ShowTrainingsCommand is left
 * unset and must be assigned by whoever builds the context. Trainings starts as an empty list
 * rather than null.
 */
using System.Collections.Generic;
using VelbeVik.Services.Authentication;
using VelbeVik.Services.Navigation;
using VelbeVik.Services.Utilities;
using VelbeVik.Navigator;

namespace VelbeVik.SubViews.Trainings
{
    /// <summary>
    ///     TrainingViewContext.
    /// </summary>
    public class TrainingViewContext
    {
        private readonly INavigator _navigator;
        public IAuthenticationManager AuthenticationManager { get; }

        public TrainingViewContext(IAuthenticationManager authenticationManager, INavigator navigator)
        {
            _navigator = navigator;
            AuthenticationManager = authenticationManager;
            GoToMyProfileCommand = new DelegateCommand(GoToMyProfileAction);
        }

        /// <summary>
        /// Gets or sets the show trainings command.
        /// </summary>
        public DelegateCommand ShowTrainingsCommand { get; set; }

        /// <summary>
        /// Gets or sets the show open profile command.
        /// </summary>
        public DelegateCommand GoToMyProfileCommand { get; set; }

        /// <summary>
        /// Login state is read each time the command runs, not at construction. A logged-in user
        /// reaches the profile view and anyone else reaches the login view.
        /// </summary>
        private void GoToMyProfileAction()
        {
            _navigator.ShowView
            (AuthenticationManager.IsUserLoggedIn
            ? NavigationTypeKey.UserProfile
            : NavigationTypeKey.Login);
        }

        public IEnumerable<TrainingViewItem> Trainings { get; set; } = new List<TrainingViewItem>();
    }
}
