/*
 * Tests of the encryption API, in which the test plays the sending application using .NET RSA.
 * CreateKey registers a key pair for an API id, a type (Internal or External) and a version, and
 * gets back both PEM keys. VerifyQuery encrypts a payload to the service's Internal public key and
 * signs the ciphertext with the sender's External private key, and VerifyAndDecrypt must then
 * check the signature against the named version. Other tests cover listing, lookup, fresh key
 * generation, encrypting a user id to a service, and how marking an API id compromised stops its
 * keys being served or used.
 */
using System.Net;
using System.Net.Http.Json;
using System.Security.Cryptography;
using System.Text;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using RevenueCompanionSuite.Infrastructure.Persistence.Contexts;
using Xunit;

namespace RevenueCompanionSuite.Tests
{
    [Collection("Program")]
    public class EncryptionTests
    {
        private readonly ProgramFixture _program;

        public EncryptionTests(ProgramFixture program)
        {
            _program = program;
        }

        /// <summary>
        /// The body defaults to null for calls such as CompromiseApiKey that take everything from
        /// the query string.
        /// </summary>
        private static async Task<(HttpStatusCode Status, JObject Body)> Post(HttpClient client, string path, object body = null)
        {
            var reply = await client.PostAsJsonAsync($"api/Encryption/{path}", body);
            return (reply.StatusCode, JObject.Parse(await reply.Content.ReadAsStringAsync()));
        }

        /// <summary>
        /// GetStringAsync throws on an HTTP status that is not success, so Get only suits endpoints
        /// that report failure inside the body, as GetApiKeyById does with its "statusCode" of 404.
        /// </summary>
        private static async Task<JObject> Get(HttpClient client, string path) =>
            JObject.Parse(await client.GetStringAsync($"api/Encryption/{path}"));

        /// <summary>
        /// The key type goes in the query string and the API details in the body; only the reply's
        /// "data" object, which holds the id, type, version and both keys, is returned.
        /// </summary>
        private static async Task<JObject> CreateKey(HttpClient client, string apiId, string type, string version = "v1") =>
            (JObject)(await Post(client, $"CreateApplicationEncryptionKey?encryptionKeyType={type}",
                new { ExternalApiId = apiId, ExternalApiName = apiId + " app", Version = version, BaseUrl = $"https://{apiId}.example.org" })).Body["data"];

        private static RSA Rsa(string pem)
        {
            var rsa = RSA.Create();
            // ImportFromPem reads either a public or a private key PEM, so the same helper serves
            // for encrypting, signing, decrypting and exporting.
            rsa.ImportFromPem(pem);
            return rsa;
        }

        /// <summary>
        /// What a sending application does: encrypts to the service's internal public key and signs
        /// the encrypted bytes with its own private key.
        /// </summary>
        private static string VerifyQuery(string payload, string servicePublicKey, string senderPrivateKey, string version, string apiId)
        {
            // OAEP with SHA-256 limits the plaintext to the key size in bytes minus 66, so
            // payloads passed here must stay short.
            var data = Rsa(servicePublicKey).Encrypt(Encoding.UTF8.GetBytes(payload), RSAEncryptionPadding.OaepSHA256);
            // The signature covers the ciphertext rather than the plaintext, so it can be checked
            // before decrypting.
            var signature = Rsa(senderPrivateKey).SignData(data, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            // Base64 can contain '+', '/' and '=', which would be changed in a query string, so
            // both values are escaped.
            return $"VerifyAndDecrypt?encryptedData={Uri.EscapeDataString(Convert.ToBase64String(data))}&signature={Uri.EscapeDataString(Convert.ToBase64String(signature))}&senderKeyVersion={version}&serviceId={apiId}";
        }

        [Fact]
        public async Task CreateApplicationEncryptionKey_stores_the_public_key_and_hands_out_the_pair()
        {
            var client = await _program.SignedInClient("enc-create@example.org");
            var created = await CreateKey(client, "enc-create", "Internal");

            // An Internal key comes back with encryptionKeyType 0.
            Assert.Equal(("enc-create", "v1", 0), ((string)created["externalApiId"], (string)created["version"], (int)created["encryptionKeyType"]));
            // The public key deriving exactly from the returned private key shows the two form one
            // pair, in the same PEM format.
            Assert.Equal((string)created["publicKey"], Rsa((string)created["privateKey"]).ExportSubjectPublicKeyInfoPem());
            using var scope = _program.Services.CreateScope();
            var row = await scope.ServiceProvider.GetRequiredService<ApplicationDbContext>().ApiKey.SingleAsync(k => k.ExternalApiId == "enc-create");
            Assert.Equal(((Guid)created["id"], (string)created["publicKey"], "https://enc-create.example.org", true), (row.Id, row.PublicKey, row.BaseUrl, row.IsActive));
        }

        [Fact]
        public async Task Key_lists_and_GetApiKeyById_serve_public_keys_by_type()
        {
            var client = await _program.SignedInClient("enc-list@example.org");
            var internalKey = await CreateKey(client, "enc-list", "Internal");
            var externalKey = await CreateKey(client, "enc-list", "External");

            // Each list serves the key of its own type, and neither exposes a private key; the
            // JObject indexer gives null when the property is missing.
            foreach (var (list, key) in new[] { ("GetAllInternalApiList", internalKey), ("GetAllExternalApiList", externalKey) })
            {
                var row = (await Get(client, list))["data"].Single(k => (string)k["externalApiId"] == "enc-list");
                Assert.Equal(((string)key["publicKey"], "https://enc-list.example.org"), ((string)row["publicKey"], (string)row["baseUrl"]));
                Assert.Null(row["privateKey"]);
            }
            var byId = await Get(client, "GetApiKeyById?apiKey=enc-list&encryptionKeyType=External");
            Assert.Equal(((string)externalKey["publicKey"], true, false), ((string)byId["data"]["publicKey"], (bool)byId["data"]["isActive"], (bool)byId["data"]["isCompromised"]));
        }

        [Fact]
        public async Task GenerateRsaKeys_gives_a_fresh_matching_pair()
        {
            var client = await _program.SignedInClient("enc-generate@example.org");
            var first = (await Get(client, "GenerateRsaKeys"))["data"];
            var second = (await Get(client, "GenerateRsaKeys"))["data"];

            Assert.Equal((string)first["publicKey"], Rsa((string)first["privateKey"]).ExportSubjectPublicKeyInfoPem());
            Assert.NotEqual((string)first["publicKey"], (string)second["publicKey"]);
        }

        [Fact]
        public async Task VerifyAndDecrypt_gives_back_a_payload_signed_with_the_senders_key_of_the_version_named()
        {
            var client = await _program.SignedInClient("enc-verify@example.org");
            var serviceKey = await CreateKey(client, "enc-verify", "Internal");
            var v1 = await CreateKey(client, "enc-verify", "External", "v1");
            await CreateKey(client, "enc-verify", "External", "v2");

            var signedWithV1 = VerifyQuery("{\"tin\":\"TIN-7\",\"amount\":250}", (string)serviceKey["publicKey"], (string)v1["privateKey"], "v1", "enc-verify");
            var result = await Get(client, signedWithV1);
            Assert.True((bool)result["succeeded"]);
            Assert.Equal(("TIN-7", 250), ((string)result["data"]["tin"], (int)result["data"]["amount"]));
            // Naming v2 while the signature was made with the v1 private key must fail
            // verification.
            var namedV2 = await Get(client, signedWithV1.Replace("senderKeyVersion=v1", "senderKeyVersion=v2"));
            Assert.Equal((false, "Invalid signature"), ((bool)namedV2["succeeded"], (string)namedV2["message"]));
        }

        [Fact]
        public async Task GetEncryptedUserId_encrypts_for_the_services_public_key()
        {
            var client = await _program.SignedInClient("enc-userid@example.org");
            var serviceKey = await CreateKey(client, "enc-userid", "External");

            // GetAsync is used instead of Get so the HTTP status can be checked.
            var reply = await client.GetAsync("api/Encryption/GetEncryptedUserId?id=user-42&serviceId=enc-userid");
            Assert.Equal(HttpStatusCode.OK, reply.StatusCode);
            var encrypted = Convert.FromBase64String((string)JObject.Parse(await reply.Content.ReadAsStringAsync())["data"]);
            // Decrypting with the External private key shows the id was encrypted to that External
            // public key.
            Assert.Equal("user-42", Encoding.UTF8.GetString(Rsa((string)serviceKey["privateKey"]).Decrypt(encrypted, RSAEncryptionPadding.OaepSHA256)));
        }

        [Fact]
        public async Task CompromiseApiKey_stops_the_key_being_served_or_trusted()
        {
            var client = await _program.SignedInClient("enc-compromise@example.org");
            var serviceKey = await CreateKey(client, "enc-compromise", "Internal");
            var senderKey = await CreateKey(client, "enc-compromise", "External");

            // Compromise is requested by API id alone, and the checks below show it affects both
            // the External and the Internal key.
            var (status, body) = await Post(client, "CompromiseApiKey?apiKey=enc-compromise");
            Assert.Equal((HttpStatusCode.OK, true), (status, (bool)body["succeeded"]));

            var byId = await Get(client, "GetApiKeyById?apiKey=enc-compromise&encryptionKeyType=External");
            Assert.Equal((404, "No active key found"), ((int)byId["statusCode"], (string)byId["message"]));
            var verify = await Get(client, VerifyQuery("{}", (string)serviceKey["publicKey"], (string)senderKey["privateKey"], "v1", "enc-compromise"));
            Assert.False((bool)verify["succeeded"]);
            // This endpoint reports the missing key as a real HTTP 404 rather than inside the
            // body.
            Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("api/Encryption/GetEncryptedUserId?id=u&serviceId=enc-compromise")).StatusCode);
            var listed = (await Get(client, "GetAllInternalApiList"))["data"].Single(k => (string)k["externalApiId"] == "enc-compromise");
            Assert.Equal((false, true), ((bool)listed["isActive"], (bool)listed["isCompromised"]));
        }
    }
}
