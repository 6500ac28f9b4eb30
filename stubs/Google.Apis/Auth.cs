// Stand-in for DotNetOpenAuth (OAuth2 client state) and Google.Apis.Authentication (OAuth2,
// DotNetOpenAuth). No network: sign-in is plain. The authorization code, the refresh token or the
// service-account user names the Drive account; the access token is that name, and a request is
// signed with "Authorization: Bearer <account>". A missing name fails as a ProtocolException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using DotNetOpenAuth.OAuth2;
using Google.Apis.Authentication.OAuth2.DotNetOpenAuth;

namespace DotNetOpenAuth.OAuth2
{
    public interface IAuthorizationState
    {
        string AccessToken { get; set; }
        string RefreshToken { get; set; }
        Uri Callback { get; set; }
        HashSet<string> Scope { get; }
    }

    public class AuthorizationState : IAuthorizationState
    {
        public AuthorizationState(IEnumerable<string> scopes = null)
        {
            Scope = new HashSet<string>(scopes ?? Enumerable.Empty<string>());
        }

        public string AccessToken { get; set; }
        public string RefreshToken { get; set; }
        public Uri Callback { get; set; }
        public HashSet<string> Scope { get; private set; }
    }

    public class AuthorizationServerDescription
    {
        public Uri AuthorizationEndpoint { get; set; }
        public Uri TokenEndpoint { get; set; }
    }
}

namespace Google.Apis.Authentication
{
    public interface IAuthenticator
    {
        void ApplyAuthenticationToRequest(HttpWebRequest request);
    }
}

namespace Google.Apis.Authentication.OAuth2
{
    public static class GoogleAuthenticationServer
    {
        public static readonly AuthorizationServerDescription Description = new AuthorizationServerDescription
        {
            AuthorizationEndpoint = new Uri("https://accounts.google.com/o/oauth2/auth"),
            TokenEndpoint = new Uri("https://accounts.google.com/o/oauth2/token")
        };
    }

    /// <summary>Asks its provider for a state on first use and signs every request with it.</summary>
    public class OAuth2Authenticator<TClient> : IAuthenticator
    {
        private readonly TClient client;
        private readonly Func<TClient, IAuthorizationState> provider;

        public OAuth2Authenticator(TClient client, Func<TClient, IAuthorizationState> provider)
        {
            this.client = client;
            this.provider = provider;
        }

        public IAuthorizationState State { get; private set; }

        public void ApplyAuthenticationToRequest(HttpWebRequest request)
        {
            if (State == null || string.IsNullOrEmpty(State.AccessToken))
                State = provider(client);
            request.Headers[HttpRequestHeader.Authorization] = "Bearer " + State.AccessToken;
        }
    }
}

namespace Google.Apis.Authentication.OAuth2.DotNetOpenAuth
{
    public class ProtocolException : Exception
    {
        public ProtocolException(string message) : base(message) { }
    }

    public class NativeApplicationClient
    {
        private readonly AuthorizationServerDescription server;

        public NativeApplicationClient(AuthorizationServerDescription server)
        {
            this.server = server;
        }

        public string ClientIdentifier { get; set; }
        /// <summary>
        /// Never read here, while the library sends it with the code or refresh token to the token
        /// endpoint.
        /// </summary>
        public string ClientSecret { get; set; }

        public Uri RequestUserAuthorization(IAuthorizationState state)
        {
            return new Uri(string.Format("{0}?response_type=code&client_id={1}&redirect_uri={2}&scope={3}", server.AuthorizationEndpoint,
                Uri.EscapeDataString(ClientIdentifier ?? ""), Uri.EscapeDataString(state.Callback == null ? "" : state.Callback.ToString()),
                Uri.EscapeDataString(string.Join(" ", state.Scope))));
        }

        /// <summary>Exchanges the code: the code names the account and becomes the refresh token.</summary>
        public IAuthorizationState ProcessUserAuthorization(string authorizationCode, IAuthorizationState state)
        {
            if (string.IsNullOrEmpty(authorizationCode))
                throw new ProtocolException("invalid_grant: no authorization code");
            state.AccessToken = state.RefreshToken = authorizationCode;
            return state;
        }

        public bool RefreshToken(IAuthorizationState state)
        {
            if (string.IsNullOrEmpty(state.RefreshToken))
                throw new ProtocolException("invalid_grant: no refresh token");
            // No server is asked and nothing expires: the refresh token is copied back as the
            // access token and the call always returns true.
            state.AccessToken = state.RefreshToken;
            return true;
        }
    }

    /// <summary>Service-account sign-in: the impersonated user names the account; the key is not checked.</summary>
    public class AssertionFlowClient
    {
        /// <summary>
        /// Both arguments are dropped; the library signs its assertion with the certificate and
        /// posts it to the server's token endpoint.
        /// </summary>
        public AssertionFlowClient(AuthorizationServerDescription server, X509Certificate2 certificate)
        {
        }

        public string ServiceAccountId { get; set; }
        public string Scope { get; set; }
        public string ServiceAccountUser { get; set; }

        public static IAuthorizationState GetState(AssertionFlowClient client)
        {
            if (string.IsNullOrEmpty(client.ServiceAccountUser))
                throw new ProtocolException("invalid_grant: no user to impersonate");
            return new AuthorizationState(new[] { client.Scope }) { AccessToken = client.ServiceAccountUser };
        }
    }
}

namespace Google.Apis.Util
{
    [AttributeUsage(AttributeTargets.Field)]
    public class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    public static class Utilities
    {
        public static string GetStringValue(this Enum value)
        {
            var attribute = value.GetType().GetField(value.ToString()).GetCustomAttribute<StringValueAttribute>();
            return attribute == null ? value.ToString() : attribute.Text;
        }
    }
}
