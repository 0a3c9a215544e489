/*
 * Wraps secure device storage for a single login token under the fixed key oauth_token. Reading,
 * writing and removing all share that key, and storage failures are swallowed instead of reaching
 * callers.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GMA.Helpers
{
    public class AuthToken
    {
        /// <summary>
        /// Returns the stored token, or the literal string "error" if storage throws, so callers
        /// must tell that sentinel apart from a real token.
        /// </summary>
        public async static Task<string> GetToken()
        {
            try
            {
                return await SecureStorage.GetAsync("oauth_token");
                
            }
            catch (Exception)
            {
                return "error";
            }

        }

        public async Task SetToken(string token)
        {
            try
            {
                await SecureStorage.SetAsync("oauth_token", token);
            }
            catch (Exception)
            {
                // Possible that device doesn't support secure storage on device.
            }
        }

        public static void RemoveToken()
        {
            try
            {
                SecureStorage.Remove("oauth_token");
            }
            catch (Exception)
            {
                // Possible that device doesn't support secure storage on device.
            }
        }
    }
}
