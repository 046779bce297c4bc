/*
 * Address records that Newtonsoft.Json reads and writes under snake_case keys, each with a copy
 * constructor. A billing address is a shipping address with an email and a phone added.
 */
using Newtonsoft.Json;

namespace RPGSuiteCloud
{
	public class ShippingAddress
	{
		public ShippingAddress() { }

		/// <summary>
		/// Copies field by field into the new object; a null other throws NullReferenceException.
		/// </summary>
		public ShippingAddress(ShippingAddress other)
		{
			FirstName = other.FirstName;
			LastName = other.LastName;
			Company = other.Company;
			Address1 = other.Address1;
			Address2 = other.Address2;
			City = other.City;
			State = other.State;
			Postcode = other.Postcode;
			Country = other.Country;
		}

		/// <summary>
		/// The JsonProperty names fix the JSON keys, so renaming a property leaves its key
		/// unchanged.
		/// </summary>
		[JsonProperty("first_name")] public string FirstName { get; set; }
		[JsonProperty("last_name")] public string LastName { get; set; }
		[JsonProperty("company")] public string Company { get; set; }
		[JsonProperty("address_1")] public string Address1 { get; set; }
		[JsonProperty("address_2")] public string Address2 { get; set; }
		[JsonProperty("city")] public string City { get; set; }
		[JsonProperty("state")] public string State { get; set; }
		[JsonProperty("postcode")] public string Postcode { get; set; }
		[JsonProperty("country")] public string Country { get; set; }
	}

	/// <summary>
	/// A shipping address with the contact fields a bill adds.
	/// </summary>
	public class BillingAddress : ShippingAddress
	{
		public BillingAddress() { }

		public BillingAddress(ShippingAddress other) : base(other)
		{
			// A plain shipping address has no email or phone, so copying one leaves both null
			// here.
			if (other is BillingAddress billing)
			{
				EmailAddress = billing.EmailAddress;
				Phone = billing.Phone;
			}
		}

		[JsonProperty("email")] public string EmailAddress { get; set; }
		[JsonProperty("phone")] public string Phone { get; set; }
	}
}
