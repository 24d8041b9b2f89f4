// Stand-in for the Plugin.Fingerprint package (not served here) and the phone's fingerprint
// sensor behind it: the sensor is always there and accepts the finger.
using System.Threading.Tasks;
using Plugin.Fingerprint.Abstractions;

namespace Plugin.Fingerprint
{
    public static class CrossFingerprint
    {
        public static IFingerprint Current { get; } = new AcceptingSensor();

        class AcceptingSensor : IFingerprint
        {
            public Task<bool> IsAvailableAsync()
            {
                return Task.FromResult(true);
            }

            public Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig)
            {
                return Task.FromResult(new FingerprintAuthenticationResult { Authenticated = true });
            }
        }
    }
}

namespace Plugin.Fingerprint.Abstractions
{
    public interface IFingerprint
    {
        Task<bool> IsAvailableAsync();
        Task<FingerprintAuthenticationResult> AuthenticateAsync(AuthenticationRequestConfiguration authRequestConfig);
    }

    public class AuthenticationRequestConfiguration
    {
        // The stand-in sensor shows no prompt, so the title and reason are not kept.
        public AuthenticationRequestConfiguration(string title, string reason)
        {
        }
    }

    public class FingerprintAuthenticationResult
    {
        public bool Authenticated { get; set; }
    }
}
