/*
 * Declares the enums shared by the API layer: the HTTP provider choice, API table indices, product
 * status, type and visibility, and logon kind. None sets explicit values, so each starts at 0 in
 * declared order.
 */
namespace RPGSuiteCloud
{
	/// <summary>
	/// BestHTTP has no provider any more: SetProvider throws for it.
	/// </summary>
	public enum ApiProviderType
	{
		RestSharp,
		BestHTTP,
		UnityWebRequest,
		WordPress
	}

	public enum ApiTableIndices
	{
		ApiKey,
		UserLogin,
		UserInfo,
		UserAssetList,
		UserAssetAccess,
		LicensedAssetList,
		LicensedAssetAccess
	}

	public enum ProductStatus
	{
		Published,
		PendingReview,
		Draft
	}

	public enum ProductType
	{
		Simple,
		Grouped,
		Variable,
		SimpleSubscription,
		VariableSubscription,
		AccountFundsDeposit
	}

	public enum ProductVisibility
	{
		Public,
		PasswordProtected,
		Private
	}

	public enum LogonType
	{
		WordPress,
		Facebook,
		Twitter
	}
}
