// Stand-in for the Thirdweb SDK: in-app and smart wallets whose address is derived from the login; no key, account or chain is reached.
using System;
using System.Numerics;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Thirdweb;
using UnityEngine;

namespace Thirdweb
{
    public enum AuthProvider { Default, Google, Apple }

    public interface IThirdwebWallet
    {
        Task<string> GetAddress();
    }

    /// <summary>A wallet whose address hashes its login with a seed made once per process (the player's account here).</summary>
    sealed class DerivedWallet : IThirdwebWallet
    {
        static readonly byte[] seed = RandomNumberGenerator.GetBytes(32);
        readonly string address;

        internal DerivedWallet(string login)
        {
            byte[] hash = SHA256.HashData(Encoding.UTF8.GetBytes(Convert.ToHexString(seed) + "|" + login));
            address = "0x" + Convert.ToHexString(hash, 0, 20).ToLowerInvariant();
        }

        public Task<string> GetAddress() => Task.FromResult(address);
    }
}

namespace Thirdweb.Unity
{
    public enum WalletProvider { InAppWallet }

    public class InAppWalletOptions
    {
        internal readonly AuthProvider authProvider;

        public InAppWalletOptions(string email = null, string phoneNumber = null, AuthProvider authprovider = AuthProvider.Default)
        {
            authProvider = authprovider;
        }
    }

    public class SmartWalletOptions
    {
        public SmartWalletOptions(bool sponsorGas) { }
    }

    public class WalletOptions
    {
        internal readonly WalletProvider provider;
        internal readonly InAppWalletOptions inAppWalletOptions;

        public WalletOptions(WalletProvider provider, BigInteger chainId, InAppWalletOptions inAppWalletOptions = null)
        {
            this.provider = provider;
            this.inAppWalletOptions = inAppWalletOptions;
        }
    }

    public class ThirdwebManager : MonoBehaviour
    {
        [NonSerialized] bool initialized;

        public static ThirdwebManager Instance { get; private set; }

        void Awake() => Instance = this;

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }

        public void Initialize() => initialized = true;

        /// <summary>Logs in with the options' social provider; the same login gives the same address for the whole process.</summary>
        public Task<IThirdwebWallet> ConnectWallet(WalletOptions walletOptions)
        {
            if (!initialized) return Task.FromException<IThirdwebWallet>(new InvalidOperationException("ThirdwebManager is not initialized."));
            InAppWalletOptions login = walletOptions?.inAppWalletOptions;
            if (login == null || login.authProvider == AuthProvider.Default)
            {
                return Task.FromException<IThirdwebWallet>(new ArgumentException("An in-app wallet needs an auth provider."));
            }
            return Task.FromResult<IThirdwebWallet>(new DerivedWallet($"{walletOptions.provider}|{login.authProvider}"));
        }

        /// <summary>The smart account of the personal wallet on the given chain.</summary>
        public async Task<IThirdwebWallet> UpgradeToSmartWallet(IThirdwebWallet personalWallet, BigInteger chainId, SmartWalletOptions smartWalletOptions)
        {
            if (!initialized) throw new InvalidOperationException("ThirdwebManager is not initialized.");
            if (personalWallet == null || smartWalletOptions == null) throw new ArgumentNullException(personalWallet == null ? nameof(personalWallet) : nameof(smartWalletOptions));
            return new DerivedWallet($"smart|{await personalWallet.GetAddress()}|{chainId}");
        }
    }
}
