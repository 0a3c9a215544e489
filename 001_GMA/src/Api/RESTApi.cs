/*
 * Wraps the member backend's HTTP endpoints as static async methods that return deserialized
 * models, raw responses or null. Most read methods build a URL that is also the MonkeyCache key.
 * When the device has no internet access and that key has an unexpired entry, they show a
 * connectivity toast and return the cached object. Otherwise they send a Bearer-authenticated GET,
 * pass the body to DeleteToken, deserialize it and cache it for one day. The other POST methods
 * skip the cache, and the gym-search and password-reset calls send a Basic header instead. Caught
 * exceptions become null, except in GetMemberships, which returns an empty list.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using GMA.Helpers;
using GMA.Models;
using Newtonsoft.Json;
using QRCoder;
using MonkeyCache;
using MonkeyCache.FileStore;
using static MonkeyCache.FileStore.Barrel;
using System.Collections.Generic;

namespace GMA.Api
{
    /// <summary>
    /// Stateless static helper. Each call creates its own HttpClientHandler and HttpClient, so no
    /// headers or connections carry over between calls. The only shared state is the MonkeyCache
    /// barrel and the token kept by AuthToken.
    /// </summary>
    class RESTApi
    {
        /// <summary>
        /// DeleteToken compares a response body to this exact text with ordinal string equality. A
        /// body that differs in whitespace, key order or the status value does not match.
        /// </summary>
        private const string NOT_AUTHORIZED_ERROR = "{\"error\":\"Not authorized\",\"status\":401}";

        /// <summary>
        /// MonkeyCache builds its storage location from ApplicationId, so this must run before
        /// Barrel.Current is first touched. Every method that reads or writes the cache calls it
        /// first. The POST-only methods never touch the cache and skip it.
        /// </summary>
        public static void SetAppId()
        {
            // Configure Monkey Cache Default Application ID
            Barrel.ApplicationId = "GMACache";
        }

        /// <summary>
        /// Returns the raw token response so the caller can read the status and the body. Returns
        /// null when the request throws. Offline, it also returns null when the cached reply cannot
        /// be used.
        /// </summary>
        public async static Task<HttpResponseMessage> Login(string email, string password, String gym_name, string device_id)
        {
            SetAppId();
            // This URL is both the request target and the cache key for the stored token reply.
            string URL = Constants.BASE_PATH + "oauth/token";
            HttpClientHandler clientHandler = new HttpClientHandler();
            // The cache is used only when both conditions hold: no internet access and an
            // unexpired entry under the token URL. Offline with no usable entry, control falls to
            // the else branch, and any exception from the POST there returns null.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                // Yielding first hands control back to the caller before the toast is raised and
                // SecureStorage is read. The rest of the method then runs as a continuation.
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                try
                {
                    // Any failure reading the cached response is turned into null, the same result
                    // as a failed network call. Only the email and password that signed in last on
                    // this phone get the cached reply, whose body (the token) is kept as text.
                    if (email != await SecureStorage.GetAsync("email") || password != await SecureStorage.GetAsync("password"))
                    {
                        return null;
                    }
                    // The synthetic 200 response wraps the cached text in a StringContent. Callers
                    // can therefore read it with the same ReadAsStringAsync path they use for a
                    // live reply.
                    var request = new HttpResponseMessage(HttpStatusCode.OK) { Content = new StringContent(Current.Get<string>(URL)) };
                    return request;
                }
                catch { return null; }
            }
            else
            {
                try
                {
                    // This path does not read or send AuthToken, because this request is what
                    // obtains a token.
                    HttpClient _client = new HttpClient(clientHandler);
                    var lang = await SecureStorage.GetAsync("lang");
                    // The display language comes from SecureStorage under "lang" and may be null
                    // if nothing was stored. The device id is passed through unchanged.
                    var login_data = new LoginData { email = email, password = password, grant_type = "password", display_language = lang, device_id = device_id };
                    // A non-null gym name, including an empty string, rebuilds the payload with
                    // gym_name set. A null gym name keeps the first payload.
                    if (gym_name != null)
                    {
                        login_data = new LoginData { email = email, password = password, gym_name = gym_name, grant_type = "password", display_language = lang, device_id = device_id };
                    }
                    // The payload is sent as a UTF-8 JSON body, unlike the query-string style of
                    // most other POSTs in this class.
                    var requestContent = new StringContent(JsonConvert.SerializeObject(login_data), Encoding.UTF8, "application/json");
                    var response = await _client.PostAsync(URL, requestContent);
                    // The cache key is the token URL alone, so only the last successful sign-in's
                    // reply is kept, whatever the gym. It expires one day after this write.
                    if (response.IsSuccessStatusCode)
                    {
                        // Only success codes reach the cache, so a rejected sign-in never replaces
                        // the last good reply.
                        Current.Add<string>(URL, await response.Content.ReadAsStringAsync(), TimeSpan.FromDays(1));
                    }

                    // Non-success responses are returned as-is and are not turned into null. Only
                    // exceptions become null.
                    return response;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The resource id "0" means no resource filter. The date and time filters are added only
        /// when non-null, and only_a_day only when true. Each distinct combination gets its own
        /// cache entry, because the full URL is the key.
        /// </summary>
        public async static Task<SchedulerList> GetSchedulers(string resource_id, string page, string date, string time, bool only_a_day)
        {
            SetAppId();
            string URL = Constants.BASE_PATH;
            // Example: resource_id "0" with page "2" gives BASE_PATH +
            // "v2/calendars/index_v2?page=2". Resource "5" with page "1" gives
            // "...index_v2?gym_resource_id=5&page=1".
            if (resource_id == "0")
            {
                URL += "v2/calendars/index_v2?page=" + page;
            }
            else
            {
                URL += "v2/calendars/index_v2?gym_resource_id=" + resource_id + "&page=" + page;
            }
            // The date and time strings are appended as given, without URL encoding. The caller
            // must pass them already in the form the server expects.
            if (date != null)
            {
                URL += "&date=" + date;
            }
            if (time != null)
            {
                URL += "&time=" + time;
            }
            // A bool concatenated into a string prints as "True", so this appends
            // "&only_a_day=True". A false value adds nothing rather than "&only_a_day=False".
            if(only_a_day == true)
            {
                URL += "&only_a_day=" + only_a_day;
            }

            // Here the cache check runs before the token is read. The endpoints below read the
            // token first and then check the cache.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                // Returns whatever the barrel holds for this URL, deserialized as a SchedulerList,
                // with no network call.
                return Current.Get<SchedulerList>(URL);
            }
            // The token comes from AuthToken and is set as a Bearer header on this client only.
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            try
            {
                // GetStringAsync throws on a non-success status code. Such responses therefore go
                // to the catch and never reach DeleteToken or the cache.
                var response = await client.GetStringAsync(URL);
                // Runs on the raw text before deserialization. If the body is the not-authorized
                // JSON, the stored token is cleared, and the object deserialized from it is still
                // cached and returned.
                DeleteToken(response);
                SchedulerList responseObj = JsonConvert.DeserializeObject<SchedulerList>(response);

                // The entry expires one day after this write. A later online call with the same
                // URL overwrites it.
                Current.Add<SchedulerList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                // Network failures, non-success codes and JSON errors all end here as null.
                // Callers must null-check.
                return null;
            }
        }

        /// <summary>
        /// The page arrives as a string and is put into the query unchanged. Each page is cached
        /// under its own URL.
        /// </summary>
        public async static Task<TrainingVideoCategoryList> GetTrainingVideoCategories(String page)
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/training_videos?" +
                "page=" + page;
            // The token is read even when the offline cache branch is then taken and the client
            // goes unused.
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            // The offline rule matches the other cached reads: no internet access plus an
            // unexpired entry for this exact URL returns the cached list.
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<TrainingVideoCategoryList>(URL);
            }

            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                TrainingVideoCategoryList responseObj = JsonConvert.DeserializeObject<TrainingVideoCategoryList>(response);
                Current.Add<TrainingVideoCategoryList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The category id is a path segment and the page is a query parameter. For example, id "3"
        /// and page "1" give "v2/training_videos/3?page=1", and that string is the cache key.
        /// </summary>
        public static async Task<TrainingVideoList> GetTrainingVideos(String video_category_id, String page)
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/training_videos/" + video_category_id +
                "?page=" + page;
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<TrainingVideoList>(URL);
            }

            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                TrainingVideoList responseObj = JsonConvert.DeserializeObject<TrainingVideoList>(response);
                Current.Add<TrainingVideoList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Fetches version data through the same cached GET flow. The URL ends with a slash, and
        /// that exact string is the cache key.
        /// </summary>
        public async static Task<GmaAppVersions> GetAppVersions()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/dashboard/get_app_latest_version/";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<GmaAppVersions>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                GmaAppVersions responseObj = JsonConvert.DeserializeObject<GmaAppVersions>(response);
                Current.Add<GmaAppVersions>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Takes no parameters, so there is one cache entry for the signed-in member's schedules.
        /// After a sign-in on the same device, the entry can still return the previous member's
        /// data until it expires.
        /// </summary>
        public async static Task<MyScheduleList> GetMySchedules()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/calendars/my_schedules";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<MyScheduleList>(URL);
            }

            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                MyScheduleList responseObj = JsonConvert.DeserializeObject<MyScheduleList>(response);
                Current.Add<MyScheduleList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Identical flow to GetMySchedules, with its own URL and cache entry, deserialized as a
        /// PtScheduleList.
        /// </summary>
        public async static Task<PtScheduleList> GetMyPTSchedules()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/calendars/my_pt_schedules";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<PtScheduleList>(URL);
            }

            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                PtScheduleList responseObj = JsonConvert.DeserializeObject<PtScheduleList>(response);
                Current.Add<PtScheduleList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Unlike Login, the password pair goes as a JSON body with a Bearer token. There is no
        /// offline check and no caching.
        /// </summary>
        public async static Task<UpdatePasswordResponse> UpdatePassword(string password, string password_confirmation)
        {
            string URL = Constants.BASE_PATH + "v2/members/update_password";

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var json = new PasswordModel { password = password, password_confirmation = password_confirmation };
                var requestContent = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);
                // The body is deserialized whatever the status code. A 4xx or 5xx reply yields an
                // UpdatePasswordResponse filled from the error JSON, if it fits, rather than null.
                UpdatePasswordResponse responseObj = JsonConvert.DeserializeObject<UpdatePasswordResponse>(await response.Content.ReadAsStringAsync());

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The birthdate is concatenated into the query without URL encoding. A value containing
        /// characters such as '&amp;' or '+' would change the query.
        /// </summary>
        public async static Task<AttendeeResponse> UpdateProfile(string birthdate)
        {
            string URL = Constants.BASE_PATH + "v2/members/update_profile?birthdate=" + birthdate;

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The POST carries an empty JSON-typed body. All data for this call travels in the
                // query string.
                var requestContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);
                AttendeeResponse responseObj = JsonConvert.DeserializeObject<AttendeeResponse>(await response.Content.ReadAsStringAsync());

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Adds the member to the calendar event whose id is given. Uses the same empty-body POST
        /// with query parameters and the same response model as the profile and notification
        /// updates.
        /// </summary>
        public async static Task<AttendeeResponse> AddAttendee(string calendar_id)
        {
            string URL = Constants.BASE_PATH + "v2/calendars/add_event_attendee?id=" + calendar_id;

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var requestContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);
                // As with the other POSTs, the body is parsed regardless of status. Only an
                // exception, such as a network failure or a body that is not valid JSON for this
                // type, returns null.
                AttendeeResponse responseObj = JsonConvert.DeserializeObject<AttendeeResponse>(await response.Content.ReadAsStringAsync());

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The notification type goes unencoded, and the bool is printed by string concatenation.
        /// For example, ("email", false) gives
        /// "?notification_type=email&amp;notification_value=False".
        /// </summary>
        public async static Task<AttendeeResponse> UpdateMemberNotification(string notification_type, bool notification_value)
        {
            string URL = Constants.BASE_PATH + "v2/members/update_member_notifications?notification_type=" + notification_type + 
                "&notification_value=" + notification_value;

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var requestContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);
                AttendeeResponse responseObj = JsonConvert.DeserializeObject<AttendeeResponse>(await response.Content.ReadAsStringAsync());

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Mirrors AddAttendee against the delete endpoint. The id is appended unencoded, and the
        /// result is parsed into the same AttendeeResponse model.
        /// </summary>
        public async static Task<AttendeeResponse> RemoveAttendee(string calendar_id)
        {
            string URL = Constants.BASE_PATH + "v2/calendars/delete_event_attendee?id=" + calendar_id;

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var requestContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);
                AttendeeResponse responseObj = JsonConvert.DeserializeObject<AttendeeResponse>(await response.Content.ReadAsStringAsync());

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same empty-body POST pattern. The portal user id goes in the query, and the reply is
        /// parsed as an AttendeeResponse.
        /// </summary>
        public async static Task<AttendeeResponse> DeletePortalUser(string portal_user_id)
        {
            string URL = Constants.BASE_PATH + "v2/members/delete_portal_user?portal_user_id=" + portal_user_id;

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var requestContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);
                AttendeeResponse responseObj = JsonConvert.DeserializeObject<AttendeeResponse>(await response.Content.ReadAsStringAsync());

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The return type shares the method's name. The reply body, whatever its status, is
        /// deserialized into that model.
        /// </summary>
        public async static Task<CancelRecurrentPayment> CancelRecurrentPayment(string payment_id)
        {
            string URL = Constants.BASE_PATH + "v2/members/cancel_recurrent_payment?id=" + payment_id;

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var requestContent = new StringContent("", Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);
                CancelRecurrentPayment responseObj = JsonConvert.DeserializeObject<CancelRecurrentPayment>(await response.Content.ReadAsStringAsync());

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Sends the player id and mobile type as an anonymous JSON object. The property names
        /// become the JSON keys player_id and mobile_type.
        /// </summary>
        public async static Task<HttpResponseMessage> AddPlayer(string player_id, String mobile_type)
        {
            string URL = Constants.BASE_PATH + "v2/members/add_player";

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                var token = await AuthToken.GetToken();
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                var json = new { player_id = player_id, mobile_type = mobile_type};
                var requestContent = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);

                // The raw response is handed back, so the caller decides what a non-success status
                // means. Null only signals an exception.
                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The Bearer token is a parameter here, not read from AuthToken. The caller controls which
        /// token authenticates the removal.
        /// </summary>
        public async static Task<HttpResponseMessage> RemovePlayer(string player_id, string token)
        {
            string URL = Constants.BASE_PATH + "v2/members/remove_player";

            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient _client = new HttpClient(clientHandler);
                _client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);
                // The JSON body carries only player_id. Mobile type is not sent on removal.
                var json = new {player_id = player_id};
                var requestContent = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                var response = await _client.PostAsync(URL, requestContent);

                return response;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// A parameterless cached GET, so one cache entry serves every caller until it expires or a
        /// later online call replaces it.
        /// </summary>
        public async static Task<SubscriptionTypeList> GetSubscriptionTypes()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/subscription_types";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<SubscriptionTypeList>(URL);
            }

            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                SubscriptionTypeList responseObj = JsonConvert.DeserializeObject<SubscriptionTypeList>(response);

                Current.Add<SubscriptionTypeList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same flow as GetSubscriptionTypes against the by-category endpoint. It keeps its own
        /// cache entry and model.
        /// </summary>
        public async static Task<SubscriptionCategoriesList> GetSubscriptionTypesByCategories()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/subscription_types_by_category";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<SubscriptionCategoriesList>(URL);
            }

            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                SubscriptionCategoriesList responseObj = JsonConvert.DeserializeObject<SubscriptionCategoriesList>(response);
                Current.Add<SubscriptionCategoriesList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// One cache entry holds the resource list. Its resource ids are the kind of value
        /// GetSchedulers can take as resource_id.
        /// </summary>
        public async static Task<GymResources> GetGymResources()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/calendars/get_gym_resources";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<GymResources>(URL);
            }

            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                GymResources responseObj = JsonConvert.DeserializeObject<GymResources>(response);
                Current.Add<GymResources>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// This call sends no Authorization header, even though a token is read. The email goes in
        /// the query URL-encoded and is part of the cache key.
        /// </summary>
        public async static Task<SubdomainList> GetSubdomains(string email_address)
        {
            SetAppId();
            // Because the encoded email is part of the key, each email address has its own cached
            // subdomain list.
            string URL = Constants.BASE_PATH + "users/get_subdomains?email=" + WebUtility.UrlEncode(email_address);
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<SubdomainList>(URL);
            }
            try
            {
                HttpClient client = new HttpClient(clientHandler);
                // DeleteToken is not called here, so this endpoint's reply never clears the stored
                // token.
                var response = await client.GetStringAsync(URL);
                SubdomainList responseObj = JsonConvert.DeserializeObject<SubdomainList>(response);
                Current.Add<SubdomainList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the signed-in member's profile through the standard cached GET. Offline with an
        /// unexpired entry, the profile may be up to a day old.
        /// </summary>
        public async static Task<MyProfile> GetMyProfile()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/me";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<MyProfile>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                MyProfile responseObj = JsonConvert.DeserializeObject<MyProfile>(response);
                Current.Add<MyProfile>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Same cached GET flow for the dashboard payload, with one cache entry.
        /// </summary>
        public async static Task<Dashboard> GetDashboard()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/dashboard";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<Dashboard>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                Dashboard responseObj = JsonConvert.DeserializeObject<Dashboard>(response);
                Current.Add<Dashboard>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Gym details are cached under one key, like the profile and dashboard.
        /// </summary>
        public async static Task<Gym> GetGymInfo()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/gym_info";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<Gym>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                Gym responseObj = JsonConvert.DeserializeObject<Gym>(response);
                Current.Add<Gym>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The endpoint returns a bare JSON array, so it is deserialized straight into a List of
        /// ClosedPeriod rather than a wrapper model.
        /// </summary>
        public async static Task<List<ClosedPeriod>> GetClosedPeriods()
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/get_closed_periods";
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<List<ClosedPeriod>>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                // The list itself is stored in the barrel. The offline branch reads it back with
                // the same List type, and that type must stay in step.
                List<ClosedPeriod> responseObj = JsonConvert.DeserializeObject<List<ClosedPeriod>>(response);
                Current.Add<List<ClosedPeriod>>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Looks up one account by gym name with a Basic Authorization header. It neither reads nor
        /// writes the cache and skips SetAppId.
        /// </summary>
        public async static Task<Account> SearchGym(string gymName)
        {
            string URL = Constants.BASE_PATH + "v2/accounts/search_gym?gym_name=" + WebUtility.UrlEncode(gymName);
            var token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient client = new HttpClient(clientHandler);
                // The header value is the Base64 of the ASCII bytes of this fixed string, as Basic
                // auth expects in the form "user:password".
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes("BASIC_AUTH_USER:BASIC_AUTH_PASSWORD");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                var response = await client.GetStringAsync(URL);
                // A non-success status throws inside GetStringAsync and returns null, so null
                // covers both "not found as an error status" and network failures.
                Account responseObj = JsonConvert.DeserializeObject<Account>(response);
                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Like SearchGym against a different endpoint. It expects a JSON array and returns a List
        /// of Account, or null on any exception.
        /// </summary>
        public async static Task<List<Account>> SearchGymList(string gymName)
        {
            string URL = Constants.BASE_PATH + "v2/accounts/search_gyms_by_code?gym_name=" + WebUtility.UrlEncode(gymName);
            var token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            try
            {
                HttpClient client = new HttpClient(clientHandler);
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes("BASIC_AUTH_USER:BASIC_AUTH_PASSWORD");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                var response = await client.GetStringAsync(URL);
                // An empty JSON array yields an empty list, not null. Callers can tell "no
                // matches" from a failed call.
                List<Account> responseObj = JsonConvert.DeserializeObject<List<Account>>(response);
                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async static Task<ForgotPasswordModel> ResetPassword(string email, string gym_name)
        {
            // The email and optional gym name are URL-encoded. A null gym name leaves the
            // parameter out, but an empty one adds "&gym_name=".
            string URL = Constants.BASE_PATH + "v2/pus/forgot_password?email=" + WebUtility.UrlEncode(email);
            // The token is read but only the Basic header is sent below.
            var token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            if(gym_name != null)
            {
                URL += "&gym_name=" + WebUtility.UrlEncode(gym_name);
            }
            try
            {
                HttpClient client = new HttpClient(clientHandler);
                // Same fixed Basic header as the gym searches. The reset request is a GET with all
                // data in the query.
                byte[] bytes = System.Text.Encoding.ASCII.GetBytes("BASIC_AUTH_USER:BASIC_AUTH_PASSWORD");
                client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(bytes));
                var response = await client.GetStringAsync(URL);
                ForgotPasswordModel responseObj = JsonConvert.DeserializeObject<ForgotPasswordModel>(response);
                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The page is an int here, so the query is always numeric. For example, page 2 gives
        /// "v2/members/memberships?page=2", which is the cache key.
        /// </summary>
        public async static Task<MembershipList> GetMemberships(int page)
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/memberships?page=" + page;
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<MembershipList>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                MembershipList responseObj = JsonConvert.DeserializeObject<MembershipList>(response);
                Current.Add<MembershipList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                // Unlike every other read, failure returns a new, empty MembershipList. Callers of
                // this method get an object even when the call fails.
                return new MembershipList();
            }
        }

        /// <summary>
        /// Paged cached GET, with each page stored under its own URL.
        /// </summary>
        public async static Task<MeasurementList> GetMeasurements(int page)
        {
            SetAppId();
            // This path starts with a slash. The resulting string is both the request URL and the
            // cache key, so it must stay identical between the write and a later offline read.
            string URL = Constants.BASE_PATH + "/v2/members/measurements?page=" + page;
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<MeasurementList>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                MeasurementList responseObj = JsonConvert.DeserializeObject<MeasurementList>(response);
                Current.Add<MeasurementList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Paged cached GET of payment history, keyed per page. On failure it returns null, unlike
        /// GetMemberships.
        /// </summary>
        public async static Task<MemberPaymentList> GetMemberPayments(int page)
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/payments?page=" + page;
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<MemberPaymentList>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                MemberPaymentList responseObj = JsonConvert.DeserializeObject<MemberPaymentList>(response);
                Current.Add<MemberPaymentList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Paged cached GET of recurring payments. Entries listed here are what
        /// CancelRecurrentPayment takes an id for.
        /// </summary>
        public async static Task<RecurrentPaymentList> GetRecurrentPayments(int page)
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/recurrent_payments?page=" + page;
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<RecurrentPaymentList>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                RecurrentPaymentList responseObj = JsonConvert.DeserializeObject<RecurrentPaymentList>(response);
                Current.Add<RecurrentPaymentList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Paged cached GET of check-ins. Offline, only pages fetched within the last day can be
        /// returned.
        /// </summary>
        public async static Task<CheckInList> GetCheckIns(int page)
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/check_ins?page=" + page;
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<CheckInList>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                CheckInList responseObj = JsonConvert.DeserializeObject<CheckInList>(response);
                Current.Add<CheckInList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Paged cached GET of notifications, following the same offline, token and cache steps as
        /// the other paged reads.
        /// </summary>
        public async static Task<NotificationList> GetNotifications(int page)
        {
            SetAppId();
            string URL = Constants.BASE_PATH + "v2/members/notifications?page=" + page;
            string token = await AuthToken.GetToken();
            HttpClientHandler clientHandler = new HttpClientHandler();
            var client = new HttpClient(clientHandler);
            client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token);

            if (Xamarin.Essentials.Connectivity.NetworkAccess != NetworkAccess.Internet && !Current.IsExpired(URL))
            {
                await Task.Yield();
                Acr.UserDialogs.UserDialogs.Instance.Toast(Resources.AppResources.CheckInternetConnection, TimeSpan.FromSeconds(5));
                return Current.Get<NotificationList>(URL);
            }
            try
            {
                var response = await client.GetStringAsync(URL);
                DeleteToken(response);
                NotificationList responseObj = JsonConvert.DeserializeObject<NotificationList>(response);
                Current.Add<NotificationList>(URL, responseObj, TimeSpan.FromDays(1));

                return responseObj;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Clears the stored token when a body exactly equals NOT_AUTHORIZED_ERROR. The caller
        /// still goes on to deserialize and cache the same body.
        /// </summary>
        private static void DeleteToken(String response)
        {
            try
            {
                if (response == NOT_AUTHORIZED_ERROR)
                {
                    // Any exception from RemoveToken is swallowed by the empty catch, so the
                    // request that triggered the check still completes normally.
                    AuthToken.RemoveToken();
                }
            }
            catch { }
        }
    }
}
