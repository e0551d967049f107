/*
 * Tracks whether a user is signed in and holds their authentication token. State is stored in
 * client settings, reached through short-lived units of work, and mirrored in memory as the raw
 * token string, its parsed AuthToken, the user name, the Uid and the login flags. The constructor
 * restores a stored session. LoginAsync posts credentials, saves the result and reads it back,
 * while LogoutAsync overwrites the saved data. GetValidUserAuthenticationToken refreshes a token
 * that is near expiry or older than a day, falling back to a full re-login or to logout when a
 * refresh cannot succeed.
 */
using VelbeVik.Services.Base.UnitOfWork;
using VelbeVik.Services.ClientSettings;
using VelbeVik.Services.Download;
using VelbeVik.Services.Network;
using VelbeVik.Services.Notification;
using VelbeVik.Services.Utilities.Http;
using VelbeVik.Services.Utilities.Url;
using DRAVEVIO.DRASALIN.CommunicationModel.Enum;
using DRAVEVIO.DRASALIN.CommunicationModel.Model.Auth;
using DRAVEVIO.DRASALIN.Common.Utilities.Resolver;
using Newtonsoft.Json;
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace VelbeVik.Services.Authentication
{
    public class AuthenticationManager : IAuthenticationManager
    {
        private readonly IUrlGenerator _urlGenerator;
        private readonly INetworkManager _networkManager;
        private readonly IUnitOfWorkFactory _unitOfWorkFactory;
        private readonly IUserLoginRefreshService _userLoginRefreshService;
        /// <summary>
        /// Full user name read from the FullUsername setting; it is exposed through
        /// LoggedInUserName only while IsUserLoggedIn is true.
        /// </summary>
        private string _authenticatedUser;
        /// <summary>
        /// Parsed token, set when the internal flag is checked and after a refresh;
        /// GetValidUserAuthenticationToken reads its ExpireDate and InsertDate.
        /// </summary>
        private AuthToken _authToken;
        /// <summary>
        /// Cached raw token. When it is null or empty, GetAuthTokenString reloads it from the
        /// settings store, so clearing it forces the next read to see newly saved data.
        /// </summary>
        private string _tokenString;

        public AuthenticationManager(
            IUrlGenerator urlGenerator,
            IUnitOfWorkFactory unitOfWorkFactory,
            INetworkManager networkManager,
            IUserLoginRefreshService userLoginRefreshService)
        {
            _urlGenerator = urlGenerator;
            _networkManager = networkManager;
            _unitOfWorkFactory = unitOfWorkFactory;
            _userLoginRefreshService = userLoginRefreshService;

            // A token stored by an earlier run counts as logged in; IsLoggedFromLastSession marks
            // that case, and SaveLoginData resets it.
            using (var uow = _unitOfWorkFactory.Create())
            {
                IfLoggedInThenAuthenticateCurrentUser(uow);
                if (IsUserLoggedIn)
                {
                    IsLoggedFromLastSession = true;
                }
            }
        }

        public bool IsUserLoggedIn { get; private set; }
        public bool IsInternalUserLoggedIn { get; private set; }

        private void IfLoggedInThenAuthenticateCurrentUser(IUnitOfWork uow)
        {
            var clientSettingsRepository = new ClientSettingsRepository(uow);
            // Loading the token here also primes the cache that CheckIfUserIsAuthenticatedInternal
            // reads through GetAuthTokenString. A blank or whitespace token leaves the user logged
            // out.
            _tokenString = clientSettingsRepository.GetString(ClientSettingType.ClientAuthenticationToken, string.Empty);

            if (!string.IsNullOrWhiteSpace(_tokenString))
            {
                AuthenticateCurrentUser(uow);
            }
        }

        public string LoggedInUserName
        {
            get
            {
                // Returns null whenever the user is not logged in, even if a name is still held.
                if (!IsUserLoggedIn)
                {
                    return null;
                }

                return _authenticatedUser;
            }
        }

        public string Uid { get; private set; }

        public bool IsLoggedFromLastSession { get; private set; }

        /// <summary>
        /// State is cleared first so that a failed request leaves the user logged out, and so that
        /// the token saved afterwards is re-read instead of served from the cache. A null response
        /// throws ArgumentException, and exceptions from PostAsync propagate.
        /// </summary>
        public async Task<LoginResult> LoginAsync(string userName, string password, bool isDuringUpdate = false)
        {
            UnAuthenticateCurrentUser();

            var url = _urlGenerator.GetContentUrl("login");

            var result = await Resolver.Resolve<IDownloadService>().PostAsync<LoginResult>(url,
                new[]
                {
                    new Parameter
                    {
                        Name = "username",
                        Type = ParameterType.RequestBody,
                        Value = userName
                    },
                    new Parameter
                    {
                        Name = "password",
                        Type = ParameterType.RequestBody,
                        Value = password
                    }
                });

            if (result == null)
            {
                throw new ArgumentException("login did not return a result");
            }

            // The name returned by the server moves to FullUsername, and Username becomes the name
            // the user typed.
            result.FullUsername = result.Username;
            result.Username = userName;

            await SaveLoginData(result);

            return result;
        }

        /// <summary>
        /// Writes the result, then reads the user name, Uid and token back within the same unit of
        /// work, so in-memory state matches what was stored.
        /// </summary>
        public async Task SaveLoginData(LoginResult loginResult)
        {
            using (var uow = _unitOfWorkFactory.Create())
            {
                await OverwriteSavedAuthenticationData(loginResult, uow);

                AuthenticateCurrentUser(uow);
                IsLoggedFromLastSession = false;
            }
        }

        private void AuthenticateCurrentUser(IUnitOfWork uow)
        {
            var clientSettingsRepository = new ClientSettingsRepository(uow);

            _authenticatedUser = clientSettingsRepository.GetString(ClientSettingType.FullUsername);
            Uid = clientSettingsRepository.GetString(ClientSettingType.PortfolioUserId);
            // Sets the logged-in flag without checking that a name or id was found; only the
            // internal flag depends on parsing the token.
            IsUserLoggedIn = true;
            IsInternalUserLoggedIn = CheckIfUserIsAuthenticatedInternal();
        }

        /// <summary>
        /// Resets the flags, the cached token string and the user name; Uid and _authToken keep
        /// their values.
        /// </summary>
        private void UnAuthenticateCurrentUser()
        {
            IsUserLoggedIn = false;
            _tokenString = string.Empty;
            IsInternalUserLoggedIn = false;
            _authenticatedUser = null;
        }

        /// <summary>
        /// Any exception is caught and reported as Success false. If the overwrite throws, the
        /// in-memory state is not cleared.
        /// </summary>
        public async Task<LogoutResult> LogoutAsync()
        {
            var success = false;
            try
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    await OverwriteSavedAuthenticationData(null, uow);

                    UnAuthenticateCurrentUser();
                    var notificationService = Resolver.Resolve<INotificationService>();
                    notificationService.MarkAsDirty();
                }

                success = true;
            }
            catch (Exception)
            {
                success = false;
            }

            return new LogoutResult { Success = success };
        }

        /// <summary>
        /// Passing null is how LogoutAsync clears the stored authentication data.
        /// </summary>
        private static async Task OverwriteSavedAuthenticationData(LoginResult loginResult, IUnitOfWork uow)
        {
            var clientSettingsRepository = new ClientSettingsRepository(uow);
            await clientSettingsRepository.OverwriteAuthenticationData(loginResult);
        }

        private bool CheckIfUserIsAuthenticatedInternal()
        {
            // Caches the parsed token in _authToken as a side effect; a missing token means the
            // user is not internal.
            _authToken = GetAuthToken();
            if (_authToken == null)
            {
                return false;
            }

            // This is a temporary fallback, we don't know when will the fallback token expire
            if (_authToken.Claims == null && _authToken.Email == null && _authToken.InsertDate == DateTime.MinValue)
            {
                return true;
            }

            // The IsInternalUser claim decides, defaulting to false when the claim is absent.
            return _authToken.GetClaim(AuthClaim.IsInternalUser, false);
        }

        private AuthToken GetAuthToken()
        {
            var jsonAuthToken = GetAuthTokenString();
            return string.IsNullOrEmpty(jsonAuthToken) ? null : AuthToken.Deserialize(jsonAuthToken);
        }

        public string GetAuthTokenString()
        {
            if (string.IsNullOrEmpty(_tokenString))
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    _tokenString = GetClientAuthenticationTokenFromDataBase(uow);
                }
            }

            return _tokenString;
        }

        private static string GetClientAuthenticationTokenFromDataBase(IUnitOfWork uow)
        {
            var clientSettingsRepository = new ClientSettingsRepository(uow);
            return clientSettingsRepository.GetString(ClientSettingType.ClientAuthenticationToken);
        }

        /// <summary>
        /// Returns the cached token string, refreshed when needed, with an empty string in place of
        /// null.
        /// </summary>
        public async Task<string> GetValidUserAuthenticationToken()
        {
            // Tokens expiring within the next five minutes are treated as expired.
            var fiveMinutesEarly = DateTime.UtcNow.AddMinutes(5);

            // Regenerate token if expired soon or is not authenticated
            // or if more than 1 day passed since last token generation (to add eventual changes in the user)
            // but only if we are sure we are not logged in
            if (_authToken != null && (_authToken.ExpireDate <= fiveMinutesEarly || _authToken.InsertDate < DateTime.UtcNow.AddDays(-1)) && !IsUserLoggedIn)
            {
                UnAuthenticateCurrentUser();
                _authToken = null;
            }

            // Example: a token expiring three minutes from now meets ExpireDate <= now + 5
            // minutes, and one inserted 25 hours ago meets InsertDate < now - 1 day; either
            // triggers a refresh while logged in. A null _authToken skips both checks.
            if ((_authToken != null && (_authToken.ExpireDate <= fiveMinutesEarly || _authToken.InsertDate < DateTime.UtcNow.AddDays(-1))) && IsUserLoggedIn)
            {
                // A null result (offline or refused) empties the cache, so the next
                // GetAuthTokenString reloads from the store.
                _tokenString = await RefreshAuthToken(_tokenString, _authToken?.ExpireDate ?? DateTime.UtcNow.AddHours(-1));
            }

            return _tokenString ?? string.Empty;
        }

        private async Task<string> RefreshAuthToken(string token, DateTime currentTokenExpirationDate)
        {
            if (!_networkManager.IsConnected)
            {
                return null;
            }

            // An expired or missing token cannot refresh itself, so a full re-login runs instead;
            // if it fails, the result is an empty string.
            if (currentTokenExpirationDate <= DateTime.UtcNow || string.IsNullOrEmpty(token))
            {
                return !await _userLoginRefreshService.RefreshLogin() ? string.Empty : GetAuthTokenString();
            }

            var newToken = await GetAsync<RefreshTokenResult>(_urlGenerator.GetRefreshTokenRelativeUrl(), token,
                UrlType.Absolute, CancellationToken.None);

            // A missing or unsuccessful response logs the user out, clearing the stored login
            // data.
            if (newToken == null || !newToken.Success)
            {
                await LogoutAsync();

                return null;
            }
            else
            {
                using (var uow = _unitOfWorkFactory.Create())
                {
                    // The new token is stored first, so a later restart reads the refreshed value.
                    await new ClientSettingsRepository(uow).InsertOrReplace(
                        new ClientSetting(ClientSettingType.ClientAuthenticationToken, newToken.ClientAuthenticationToken));
                }

                // The new token is stored, cached in _authToken and returned.
                _authToken = string.IsNullOrEmpty(newToken.ClientAuthenticationToken)
                    ? null
                    : AuthToken.Deserialize(newToken.ClientAuthenticationToken);
                return newToken.ClientAuthenticationToken;
            }
        }

        /// <summary>
        /// A malformed body yields default instead of throwing, while errors from GetRawAsync
        /// propagate.
        /// </summary>
        private static async Task<TResult> GetAsync<TResult>(string url, string token, UrlType urlType, CancellationToken cancellationToken)
        {
            var sw = new Stopwatch();
            sw.Start();
            try
            {
                var json = await Resolver.Resolve<IDownloadService>().GetRawAsync(url, token, urlType, cancellationToken);
                return TryDeserialize<TResult>(json);
            }
            finally
            {
                sw.Stop();
            }
        }

        private static TDestination TryDeserialize<TDestination>(string json)
        {
            try
            {
                // On a parse failure the error is written to the console and default is returned,
                // which is null for reference types such as RefreshTokenResult.
                return JsonConvert.DeserializeObject<TDestination>(json);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                Console.WriteLine($"Error when deserialization JSON. Destination type is: {typeof(TDestination)}");

                return default;
            }
        }
    }
}
