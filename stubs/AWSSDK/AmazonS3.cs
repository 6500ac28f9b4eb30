// Stand-in for the AWS SDK for .NET v1 (Amazon S3 client). No network: a bucket is the folder
// <store>/s3/<bucket>, an object the file at its key ('/' makes subfolders, a key ending in '/' is a
// folder). Each object's owner and grants are kept in <store>/s3-acl/<bucket>/<key>.acl (a folder's
// as ".acl" inside it). Store = env DALVALIN_STUB_STORE, default ./stub-store.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Amazon.S3;
using Amazon.S3.Model;

namespace Amazon
{
    public static class AWSClientFactory
    {
        public static AmazonS3 CreateAmazonS3Client(string awsAccessKey, string awsSecretAccessKey)
        {
            return CreateAmazonS3Client(awsAccessKey, awsSecretAccessKey, new AmazonS3Config());
        }

        public static AmazonS3 CreateAmazonS3Client(string awsAccessKey, string awsSecretAccessKey, AmazonS3Config config)
        {
            return new AmazonS3Client(awsAccessKey, awsSecretAccessKey, config);
        }
    }
}

namespace Amazon.S3
{
    public interface AmazonS3 : IDisposable
    {
        ListBucketsResponse ListBuckets();
        PutObjectResponse PutObject(PutObjectRequest request);
        GetACLResponse GetACL(GetACLRequest request);
        SetACLResponse SetACL(SetACLRequest request);
        string GetPreSignedURL(GetPreSignedUrlRequest request);
    }

    public class AmazonS3Config
    {
        public int MaxErrorRetry { get; set; } = 3;
    }

    public class AmazonS3Exception : Exception
    {
        public AmazonS3Exception(string message, HttpStatusCode statusCode, string errorCode) : base(message)
        {
            StatusCode = statusCode;
            ErrorCode = errorCode;
        }

        public HttpStatusCode StatusCode { get; private set; }
        public string ErrorCode { get; private set; }
    }

    public class AmazonS3Client : AmazonS3
    {
        private readonly string accessKey;

        /// <summary>
        /// The secret key and the config are ignored here. The SDK signs each request with the
        /// secret key and retries failed ones up to MaxErrorRetry. Only the access key is kept, and
        /// only to name the owner.
        /// </summary>
        public AmazonS3Client(string awsAccessKey, string awsSecretAccessKey, AmazonS3Config config)
        {
            accessKey = awsAccessKey;
        }

        private static string Root(string tree)
        {
            return Path.Combine(Environment.GetEnvironmentVariable("DALVALIN_STUB_STORE") ?? "stub-store", tree);
        }

        private static string Hex(byte[] hash)
        {
            return BitConverter.ToString(hash).Replace("-", string.Empty).ToLowerInvariant();
        }

        // Object path in the given tree; fails unless the bucket folder exists.
        private static string KeyPath(string tree, string bucket, string key)
        {
            if (!Directory.Exists(Path.Combine(Root("s3"), bucket)))
                throw new AmazonS3Exception("The specified bucket does not exist.", HttpStatusCode.NotFound, "NoSuchBucket");
            return Path.Combine(Root(tree), bucket) + Path.DirectorySeparatorChar + key.Replace('/', Path.DirectorySeparatorChar);
        }

        private static string AclPath(string bucket, string key)
        {
            var path = KeyPath("s3-acl", bucket, key) + ".acl";
            if (!File.Exists(path))
                throw new AmazonS3Exception("The specified key does not exist.", HttpStatusCode.NotFound, "NoSuchKey");
            return path;
        }

        private static void WriteAcl(string path, S3AccessControlList acl)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, new[] {acl.Owner.Id + "\t" + acl.Owner.DisplayName}.Concat(acl.Grants.Select(g => g.Grantee.EmailAddress + "\t" + g.Permission)));
        }

        public ListBucketsResponse ListBuckets()
        {
            var root = Root("s3");
            var names = Directory.Exists(root) ? Directory.GetDirectories(root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal) : Enumerable.Empty<string>();
            return new ListBucketsResponse {Buckets = names.Select(n => new S3Bucket {BucketName = n}).ToList()};
        }

        /// <summary>
        /// ContentType and ReadWriteTimeout are ignored here, unlike the SDK, which sends the
        /// content type for S3 to store with the object.
        /// </summary>
        public PutObjectResponse PutObject(PutObjectRequest request)
        {
            var path = KeyPath("s3", request.BucketName, request.Key);
            var folder = request.Key.EndsWith("/");
            Directory.CreateDirectory(folder ? path : Path.GetDirectoryName(path));

            var content = request.InputStream ?? (request.FilePath != null ? File.OpenRead(request.FilePath) : (Stream)new MemoryStream(Encoding.UTF8.GetBytes(request.ContentBody ?? string.Empty)));
            string etag;
            using (content)
            using (var md5 = MD5.Create())
            {
                using (var target = new CryptoStream(folder ? Stream.Null : File.Create(path), md5, CryptoStreamMode.Write))
                    content.CopyTo(target);
                etag = "\"" + Hex(md5.Hash) + "\"";
            }

            // The owner is derived from the access key here, whereas S3 reports the account's
            // canonical user ID and display name.
            var owner = new Owner {Id = Hex(MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(accessKey ?? string.Empty))), DisplayName = accessKey};
            WriteAcl(KeyPath("s3-acl", request.BucketName, request.Key) + ".acl", new S3AccessControlList {Owner = owner, Grants = request.Grants});
            return new PutObjectResponse {ETag = etag};
        }

        public GetACLResponse GetACL(GetACLRequest request)
        {
            var lines = File.ReadAllLines(AclPath(request.BucketName, request.Key)).Select(l => l.Split('\t')).ToList();
            var acl = new S3AccessControlList {Owner = new Owner {Id = lines[0][0], DisplayName = lines[0][1]}};
            acl.Grants.AddRange(lines.Skip(1).Select(l => new S3Grant {Grantee = new S3Grantee {EmailAddress = l[0]}, Permission = (S3Permission)Enum.Parse(typeof(S3Permission), l[1])}));
            return new GetACLResponse {AccessControlList = acl};
        }

        public SetACLResponse SetACL(SetACLRequest request)
        {
            WriteAcl(AclPath(request.BucketName, request.Key), request.ACL);
            return new SetACLResponse();
        }

        // A file URL of the store's S3 folder: there is no service to sign for.
        public string GetPreSignedURL(GetPreSignedUrlRequest request)
        {
            return new Uri(Path.GetFullPath(Root("s3")) + Path.DirectorySeparatorChar).AbsoluteUri;
        }

        public void Dispose()
        {
        }
    }
}

namespace Amazon.S3.Model
{
    public enum S3Permission
    {
        READ,
        WRITE,
        READ_ACP,
        WRITE_ACP,
        FULL_CONTROL
    }

    public class S3Grantee
    {
        public string EmailAddress { get; set; }
    }

    public class S3Grant
    {
        public S3Grantee Grantee { get; set; }
        public S3Permission Permission { get; set; }
    }

    public class Owner
    {
        public string Id { get; set; }
        public string DisplayName { get; set; }
    }

    public class S3AccessControlList
    {
        public Owner Owner { get; set; }
        public List<S3Grant> Grants { get; set; } = new List<S3Grant>();
    }

    public class S3Bucket
    {
        public string BucketName { get; set; }
    }

    public abstract class S3Response : IDisposable
    {
        public void Dispose()
        {
        }
    }

    public class ListBucketsResponse : S3Response
    {
        public List<S3Bucket> Buckets { get; set; }
    }

    public class PutObjectRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public string ContentBody { get; set; }
        public string ContentType { get; set; }
        public string FilePath { get; set; }
        public Stream InputStream { get; set; }
        public int ReadWriteTimeout { get; set; }
        public List<S3Grant> Grants { get; } = new List<S3Grant>();
    }

    public class PutObjectResponse : S3Response
    {
        public string ETag { get; set; }
    }

    public class GetACLRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
    }

    public class GetACLResponse : S3Response
    {
        public S3AccessControlList AccessControlList { get; set; }
    }

    public class SetACLRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public S3AccessControlList ACL { get; set; }
    }

    public class SetACLResponse : S3Response
    {
    }

    public class GetPreSignedUrlRequest
    {
    }
}

namespace Amazon.S3.Transfer
{
    public class TransferUtilityConfig
    {
        public long MinSizeBeforePartUpload { get; set; }
        public int DefaultTimeout { get; set; }
    }

    public class TransferUtilityUploadRequest
    {
        public string BucketName { get; set; }
        public string Key { get; set; }
        public string ContentType { get; set; }
        public string FilePath { get; set; }
        public Stream InputStream { get; set; }
    }

    // Uploads in one piece through the client: on disk there are no parts.
    public class TransferUtility : IDisposable
    {
        private readonly AmazonS3 client;

        public TransferUtility(AmazonS3 s3Client, TransferUtilityConfig config)
        {
            client = s3Client;
        }

        public void Upload(TransferUtilityUploadRequest request)
        {
            using (client.PutObject(new PutObjectRequest {BucketName = request.BucketName, Key = request.Key, ContentType = request.ContentType, FilePath = request.FilePath, InputStream = request.InputStream}))
            {
            }
        }

        public void Dispose()
        {
        }
    }
}
