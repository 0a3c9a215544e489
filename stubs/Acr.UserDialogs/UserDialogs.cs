// Stand-in for Acr.UserDialogs: a toast is shown on the phone's screen (its console).
using System;

namespace Acr.UserDialogs
{
    public interface IUserDialogs
    {
        IDisposable Toast(string message, TimeSpan? dismissTimer = null);
    }

    public static class UserDialogs
    {
        public static IUserDialogs Instance { get; } = new ConsoleDialogs();

        sealed class ConsoleDialogs : IUserDialogs, IDisposable
        {
            public IDisposable Toast(string message, TimeSpan? dismissTimer = null)
            {
                Console.WriteLine("[toast] " + message);
                return this;
            }

            public void Dispose() { }
        }
    }
}
