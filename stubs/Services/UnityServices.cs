// Stand-in for Unity Gaming Services' Core and Authentication packages: an initialization state and an anonymous player id made in this process.
using System;
using System.Linq;
using System.Threading.Tasks;
using Unity.Services.Core;

namespace Unity.Services.Core
{
    public enum ServicesInitializationState { Uninitialized, Initialized }

    public static class UnityServices
    {
        public static ServicesInitializationState State { get; private set; }

        public static Task InitializeAsync()
        {
            State = ServicesInitializationState.Initialized;
            return Task.CompletedTask;
        }

        /// <summary>A new run of the game (Engine.Reset) starts uninitialized and signed out, as a new process does.</summary>
        internal static void Reset()
        {
            State = ServicesInitializationState.Uninitialized;
            Authentication.AuthenticationService.Instance.PlayerId = null;
        }
    }
}

namespace Unity.Services.Authentication
{
    public sealed class AuthenticationService
    {
        const string Letters = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";

        public static AuthenticationService Instance { get; } = new AuthenticationService();

        /// <summary>The anonymous player's id: random, made at the first sign-in and kept for the session.</summary>
        public string PlayerId { get; internal set; }
        public bool IsSignedIn => PlayerId != null;

        public Task SignInAnonymouslyAsync()
        {
            if (UnityServices.State != ServicesInitializationState.Initialized)
            {
                return Task.FromException(new InvalidOperationException("Unity Services must be initialized before signing in."));
            }
            if (IsSignedIn) return Task.FromException(new InvalidOperationException("The player is already signed in."));
            PlayerId = new string(Enumerable.Range(0, 28).Select(_ => Letters[Random.Shared.Next(Letters.Length)]).ToArray());
            return Task.CompletedTask;
        }
    }
}
