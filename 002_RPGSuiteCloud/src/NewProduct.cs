/*
 * Holds the fields for a product to be created, which Json.NET serializes with the snake_case keys
 * given; categories are sent as integer IDs.
 */
using Newtonsoft.Json;

namespace RPGSuiteCloud
{
	public class NewProduct
	{
		[JsonProperty("title")]
		public string Title { get; set; }

		[JsonProperty("type")]
		public ProductType ProductType { get; set; }

		[JsonProperty("regular_price")]
		public float RegularPrice { get; set; }

		[JsonProperty("description")]
		public string Description { get; set; }

		[JsonProperty("short_description")]
		public string ShortDescription { get; set; }

		[JsonProperty("categories")]
		public int[] Categories { get; set; }
	}
}
