/*
 * Checks cloud-library code that needs no server. SHA1Hash must give the same lower-case hex SHA-1
 * for a byte array, a stream and a file path. The shop models must read a product's image list
 * from JSON and reject a customer whose password is empty.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;
using RPGSuiteCloud;
using Xunit;

namespace RPGSuite.Tests
{
    public class CloudOfflineTests
    {
        static readonly byte[] Sample = Encoding.UTF8.GetBytes("Jump-2 to Regina, 1105-042. " + new string('x', 500));

        [Fact]
        public void Sha1HashIsTheSameForBytesStreamAndFile()
        {
            // The reference hash is .NET's SHA1 written as lower-case hex.
            var expected = Convert.ToHexString(SHA1.HashData(Sample)).ToLowerInvariant();
            Assert.Equal(expected, Sample.SHA1Hash());
            using (var stream = new MemoryStream(Sample))
            {
                // The expected hash covers the whole array, so the stream version must hash from
                // the start and not from position 7.
                stream.Position = 7;
                Assert.Equal(expected, stream.SHA1Hash());
            }
            var file = Path.GetTempFileName();
            File.WriteAllBytes(file, Sample);
            Assert.Equal(expected, file.SHA1Hash());
            File.Delete(file);
        }

        [Fact]
        public void ShopModelsReadAProductsImageListAndCheckACustomer()
        {
            var product = JsonConvert.DeserializeObject<ExistingProduct>(
                "{\"id\":501,\"title\":\"Advanced Character Sheet\",\"images\":[{\"id\":1,\"src\":\"/images/sheet.png\",\"position\":0}]}");
            // The image's src field arrives as SourceURL.
            Assert.Equal("/images/sheet.png", Assert.Single(product.Images).SourceURL);

            var customer = new Customer { FirstName = "Ann", LastName = "Ho", Username = "ann", Password = "jumpspace", EmailAddress = "ann@example.com" };
            Assert.True(customer.IsValid);
            customer.Password = "";
            Assert.False(customer.IsValid);
        }
    }
}
