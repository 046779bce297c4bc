// Stand-in for the WooCommerce REST client the store screen uses: RestAPI holds the shop's v1 API root and
// keys, WCObject.GetProducts fetches the product list over HTTP (HttpClient) and reads it with Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace WooCommerceNET
{
    public class RestAPI
    {
        static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        public string Url { get; }
        public string Key { get; }
        public string Secret { get; }

        public RestAPI(string url, string key, string secret)
        {
            Url = url.EndsWith("/") ? url : url + "/";
            Key = key;
            Secret = secret;
        }

        /// <summary>GETs url+endpoint with the parameters and the keys in the query; throws on a non-success status.</summary>
        internal async Task<T> GetAsync<T>(string endpoint, Dictionary<string, string> parms)
        {
            // The keys always go in the query string here, whereas the WooCommerceNET RestAPI can
            // also send them in an Authorization header or, over plain HTTP, sign the request with
            // OAuth 1.0a.
            var query = (parms ?? new Dictionary<string, string>())
                .Concat(new[] { KeyValuePair.Create("consumer_key", Key), KeyValuePair.Create("consumer_secret", Secret) })
                .Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? ""));
            using var response = await Http.GetAsync(Url + endpoint + "?" + string.Join("&", query)).ConfigureAwait(false);
            var body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException("shop answered " + (int)response.StatusCode + ": " + body);
            return JsonConvert.DeserializeObject<T>(body);
        }
    }
}

namespace WooCommerceNET.WooCommerce.v1
{
    public class WCObject
    {
        readonly RestAPI _api;

        public WCObject(RestAPI api) { _api = api; }

        public Task<List<Product>> GetProducts(Dictionary<string, string> parms = null) =>
            _api.GetAsync<List<Product>>("products", parms);
    }

    public class Product
    {
        public int? id { get; set; }
        public string name { get; set; }
        public string permalink { get; set; }
        public string status { get; set; }
        public decimal? price { get; set; }
        public bool? purchasable { get; set; }
        public bool? in_stock { get; set; }
        public string short_description { get; set; }
        public List<ProductCategory> categories { get; set; } = new List<ProductCategory>();
        public List<ProductImage> images { get; set; } = new List<ProductImage>();
    }

    public class ProductCategory
    {
        public string name { get; set; }
        public string slug { get; set; }
    }

    public class ProductImage
    {
        public string src { get; set; }
    }
}
