// Stand-in for Spring.Social.Dropbox (with Spring.IO and Spring.Social.OAuth1): only the members DalvaLin calls.
// An account's app folder is <store>/dropbox/<access token>/ on disk (store = env DALVALIN_STUB_STORE or ./stub-store).
// Sign-in is a plain stand-in: a request token is a fresh Guid, the access token given to GetApi names the account.
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Spring.IO;
using Spring.Social.Dropbox.Api;
using Spring.Social.OAuth1;

namespace Spring.IO
{
    public interface IResource
    {
        Stream GetStream();
    }

    public class StreamResource : IResource
    {
        private readonly Stream _stream;

        public StreamResource(Stream stream) { _stream = stream; }

        public Stream GetStream() { return _stream; }
    }
}

namespace Spring.Social.OAuth1
{
    public class OAuthToken
    {
        public OAuthToken(string value, string secret) { Value = value; Secret = secret; }

        public string Value { get; private set; }
        public string Secret { get; private set; }
    }

    public class OAuth1Parameters : NameValueCollection
    {
    }

    public interface IOAuth1Operations
    {
        Task<OAuthToken> FetchRequestTokenAsync(string callbackUrl, NameValueCollection additionalParameters);
        string BuildAuthenticateUrl(string requestToken, OAuth1Parameters parameters);
    }
}

namespace Spring.Social.Dropbox.Api
{
    public enum AccessLevel { Full, AppFolder }

    public enum DropboxApiError { Unknown, OperationNotPermitted }

    public class DropboxApiException : Exception
    {
        public DropboxApiException(string message, DropboxApiError error) : base(message) { Error = error; }

        public DropboxApiError Error { get; private set; }
    }

    public class DropboxProfile
    {
        public string Email { get; set; }
        public long Quota { get; set; }
        public long QuotaNormal { get; set; }
        public long QuotaShared { get; set; }
    }

    public class Entry
    {
        public string Path { get; set; }
        public string Hash { get; set; }
    }

    public class DropboxLink
    {
        public string Url { get; set; }
    }

    public interface IDropbox
    {
        DropboxProfile GetUserProfile();
        Entry CreateFolder(string path);
        Entry UploadFile(IResource file, string path, bool overwrite, string revision);
        DropboxLink GetShareableLink(string path);
    }
}

namespace Spring.Social.Dropbox.Connect
{
    public class DropboxServiceProvider
    {
        public DropboxServiceProvider(string consumerKey, string consumerSecret, AccessLevel accessLevel)
        {
            // consumerSecret and accessLevel are ignored, and the keys are never checked against
            // Dropbox.
            OAuthOperations = new StubOAuth1Operations(consumerKey);
        }

        public IOAuth1Operations OAuthOperations { get; private set; }

        public IDropbox GetApi(string accessToken, string accessTokenSecret)
        {
            // Any access token is accepted and names the account folder, and the token secret is
            // ignored, whereas the real API rejects tokens that Dropbox did not issue.
            string store = Environment.GetEnvironmentVariable("DALVALIN_STUB_STORE");
            string root = Path.Combine(Path.GetFullPath(string.IsNullOrEmpty(store) ? "stub-store" : store), "dropbox", accessToken);
            Directory.CreateDirectory(root);
            return new StubDropbox(accessToken, root);
        }

        private class StubOAuth1Operations : IOAuth1Operations
        {
            private readonly string _consumerKey;

            public StubOAuth1Operations(string consumerKey) { _consumerKey = consumerKey; }

            public Task<OAuthToken> FetchRequestTokenAsync(string callbackUrl, NameValueCollection additionalParameters)
            {
                // Request tokens are random Guids made without contacting Dropbox, and the
                // callback URL and extra parameters are ignored.
                return Task.FromResult(new OAuthToken(Guid.NewGuid().ToString("N"), Guid.NewGuid().ToString("N")));
            }

            public string BuildAuthenticateUrl(string requestToken, OAuth1Parameters parameters)
            {
                string query = "oauth_token=" + Uri.EscapeDataString(requestToken) + "&oauth_consumer_key=" + Uri.EscapeDataString(_consumerKey);
                foreach (string key in parameters ?? new OAuth1Parameters())
                {
                    query += "&" + Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(parameters[key]);
                }
                return "https://www.dropbox.com/1/oauth/authenticate?" + query;
            }
        }

        private class StubDropbox : IDropbox
        {
            /// <summary>
            /// Every account gets the same fixed 2 GiB quota.
            /// </summary>
            private const long QuotaBytes = 2147483648L;
            private readonly string _account;
            private readonly string _root;

            public StubDropbox(string account, string root) { _account = account; _root = root; }

            public DropboxProfile GetUserProfile()
            {
                long used = Directory.EnumerateFiles(_root, "*", SearchOption.AllDirectories).Sum(f => new FileInfo(f).Length);
                return new DropboxProfile { Email = _account + "@dropbox.local", Quota = QuotaBytes, QuotaNormal = used, QuotaShared = 0 };
            }

            public Entry CreateFolder(string path)
            {
                string local = Local(ref path);
                if (Directory.Exists(local) || File.Exists(local))
                {
                    throw new DropboxApiException("A file or folder already exists at path '" + path + "'.", DropboxApiError.OperationNotPermitted);
                }
                Directory.CreateDirectory(local);
                return new Entry { Path = path };
            }

            public Entry UploadFile(IResource file, string path, bool overwrite, string revision)
            {
                string local = Local(ref path);
                Directory.CreateDirectory(Path.GetDirectoryName(local));
                string dir = Path.GetDirectoryName(path), name = Path.GetFileNameWithoutExtension(path), ext = Path.GetExtension(path);
                // revision is ignored here, whereas Dropbox uses a parent revision to detect a
                // conflicting edit.
                for (int i = 1; !overwrite && (File.Exists(local) || Directory.Exists(local)); i++)
                {
                    path = dir.TrimEnd('/') + "/" + name + " (" + i + ")" + ext;
                    local = Local(ref path);
                }
                using (Stream source = file.GetStream())
                using (FileStream target = File.Create(local))
                {
                    source.CopyTo(target);
                }
                string hash;
                using (MD5 md5 = MD5.Create())
                using (FileStream stored = File.OpenRead(local))
                {
                    hash = BitConverter.ToString(md5.ComputeHash(stored)).Replace("-", string.Empty).ToLowerInvariant();
                }
                return new Entry { Path = path, Hash = hash };
            }

            public DropboxLink GetShareableLink(string path)
            {
                // The link is a local file URI made without checking that the path exists, whereas
                // Dropbox gives a web link and fails for a missing path.
                return new DropboxLink { Url = new Uri(Local(ref path)).AbsoluteUri };
            }

            // Normalizes a Dropbox path to "/a/b" form and gives its place in the app folder.
            private string Local(ref string path)
            {
                path = "/" + path.Replace('\\', '/').Trim('/');
                return Path.Combine(_root, path.Substring(1).Replace('/', Path.DirectorySeparatorChar));
            }
        }
    }
}
