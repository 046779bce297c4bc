using System;
using Newtonsoft.Json;

namespace RPGSuiteCloud
{
	/// <summary>
	/// Maps a product as the store returns it. Each JsonProperty string must match the server field
	/// exactly, including the spelling "purchaseable". Prices are float, so amounts with cents may
	/// not be exact; for example, 19.99 is held as about 19.9899998. Categories arrive here as
	/// strings, while NewProduct sends them as int ids. Images holds ProductImageMetadata entries,
	/// with position giving their order.
	/// </summary>
	public class ExistingProduct
	{
		/// <summary>
		/// Product name
		/// </summary>
		[JsonProperty("title")]
		public string Title { get; set; }

		/// <summary>
		/// Product (post) ID.
		/// </summary>
		[JsonProperty("id")]
		public int ProductId { get; set; }

		/// <summary>
		/// The date the product was created, in the GMT timezone
		/// </summary>
		[JsonProperty("created_at")]
		public DateTime CreationTime { get; set; }

		/// <summary>
		/// The date the product was last modified, in GMT
		/// </summary>
		[JsonProperty("updated_at")]
		public DateTime LastUpdateTime { get; set; }

		/// <summary>
		/// Product type
		/// </summary>
		[JsonProperty("type")]
		public ProductType ProductType { get; set; }

		/// <summary>
		/// Product status (post status)
		/// </summary>
		[JsonProperty("status")]
		public ProductStatus ProductStatus { get; set; }

		/// <summary>
		/// If the product is downloadable
		/// </summary>
		[JsonProperty("downloadable")]
		public bool IsDownloadable { get; set; }

		/// <summary>
		/// If the product is virtual
		/// </summary>
		[JsonProperty("virtual")]
		public bool IsVirtual { get; set; }

		/// <summary>
		/// Product URL
		/// </summary>
		[JsonProperty("permalink")]
		public string Permalink { get; set; }

		/// <summary>
		/// Unique identifier (a.k.a. slug) for the product
		/// </summary>
		[JsonProperty("sku")]
		public string SKU { get; set; }

		/// <summary>
		/// Current product price, will return a zero value if the product is out of stock or has no price set
		/// </summary>
		[JsonProperty("price")]
		public float Price { get; set; }

		/// <summary>
		/// Product regular price
		/// </summary>
		[JsonProperty("regular_price")]
		public float RegularPrice { get; set; }

		/// <summary>
		/// Product sale price, will return a zero value if the product is not on sale
		/// </summary>
		[JsonProperty("sale_price")]
		public float SalePrice { get; set; }

		/// <summary>
		/// If the product is taxable
		/// </summary>
		[JsonProperty("taxable")]
		public bool IsTaxable { get; set; }

		/// <summary>
		/// Tax status
		/// </summary>
		[JsonProperty("tax_status")]
		public string TaxStatus { get; set; }

		/// <summary>
		/// Tax class
		/// </summary>
		[JsonProperty("tax_class")]
		public string TaxClass { get; set; }

		/// <summary>
		/// If the product can only be purchased individually
		/// </summary>
		[JsonProperty("sold_individually")]
		public bool IsSoldIndividually { get; set; }

		/// <summary>
		/// If the product can be bought
		/// </summary>
		[JsonProperty("purchaseable")]
		public bool IsPurchaseable { get; set; }

		/// <summary>
		/// If the product is featured
		/// </summary>
		[JsonProperty("featured")]
		public bool IsFeatured { get; set; }

		/// <summary>
		/// If the product is visible
		/// </summary>
		[JsonProperty("visible")]
		public bool IsVisible { get; set; }

		/// <summary>
		/// If the product is on sale
		/// </summary>
		[JsonProperty("on_sale")]
		public bool IsOnSale { get; set; }

		/// <summary>
		/// List of categories
		/// </summary>
		[JsonProperty("categories")]
		public string[] Categories { get; set; }

		/// <summary>
		/// List of images
		/// </summary>
		[JsonProperty("images")]
		public ProductImageMetadata[] Images { get; set; }
	}

	/// <summary>
	/// One product image as returned inside "images". Bound only through the JsonProperty names.
	/// </summary>
	public class ProductImageMetadata
	{
		/// <summary>
		///  Image ID
		/// </summary>
		[JsonProperty("id")]
		public int ImageId { get; set; }

		/// <summary>
		/// The date the image was created, in GMT
		/// </summary>
		[JsonProperty("created_at")]
		public DateTime CreationTime { get; set; }

		/// <summary>
		/// The date the image was last modified, in GMT
		/// </summary>
		[JsonProperty("updated_at")]
		public DateTime LastUpdateTime { get; set; }

		/// <summary>
		/// Image URL
		/// </summary>
		[JsonProperty("src")]
		public string SourceURL { get; set; }

		/// <summary>
		/// Image name
		/// </summary>
		[JsonProperty("title")]
		public string Title { get; set; }

		/// <summary>
		/// Image alternative text
		/// </summary>
		[JsonProperty("alt")]
		public string AltText { get; set; }

		/// <summary>
		/// Image position
		/// </summary>
		[JsonProperty("position")]
		public int Position { get; set; }
	}
}
