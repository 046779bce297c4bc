/*
 * Models a shop customer that Json.NET serializes under snake_case keys. A customer can be built
 * from a billing or shipping address, copying the names (and the email, from billing only) and
 * giving the customer new address objects for both slots. IsValid needs the names, username,
 * password and email all non-empty. A customer made from an address therefore stays invalid until
 * its username and password are set.
 */
using Newtonsoft.Json;

namespace RPGSuiteCloud
{
	public class Customer
	{

		public Customer() { }

		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(FirstName) &&
			               !string.IsNullOrEmpty(LastName) &&
			               !string.IsNullOrEmpty(Username) &&
			               !string.IsNullOrEmpty(Password) && 
			               !string.IsNullOrEmpty(EmailAddress); }
		}

		public Customer(BillingAddress billingAddress)
		{
			FirstName = billingAddress.FirstName;
			LastName = billingAddress.LastName;
			EmailAddress = billingAddress.EmailAddress;

			ShippingAddress = new ShippingAddress(billingAddress);
			BillingAddress = new BillingAddress(billingAddress);
		}

		public Customer(ShippingAddress shippingAddress)
		{
			FirstName = shippingAddress.FirstName;
			LastName = shippingAddress.LastName;

			ShippingAddress = new ShippingAddress(shippingAddress);
			BillingAddress = new BillingAddress(shippingAddress);
		}

		public static implicit operator Customer(ShippingAddress shippingAddress)
		{
			// Both implicit conversions run the matching constructor and then assign fresh address
			// copies again in the object initializer.
			return new Customer(shippingAddress) {
				ShippingAddress = new ShippingAddress(shippingAddress),
				BillingAddress = new BillingAddress(shippingAddress),
			};
		}

		public static implicit operator Customer(BillingAddress billingAddress)
		{
			return new Customer(billingAddress) {
				ShippingAddress = new ShippingAddress(billingAddress),
				BillingAddress = new BillingAddress(billingAddress),
			};
		}

		[JsonProperty("email")]
		public string EmailAddress { get; set; }
		[JsonProperty("first_name")]
		public string FirstName { get; set; }
		[JsonProperty("last_name")]
		public string LastName { get; set; }

		[JsonProperty("username")]
		public string Username { get; set; }
		[JsonProperty("password")]
		public string Password { get; set; }

		[JsonProperty("billing_address")]
		public BillingAddress BillingAddress { get; set; }
		[JsonProperty("shipping_address")]
		public ShippingAddress ShippingAddress { get; set; }
	}
}
