/*
 * Carries an upload URL or, instead, an error message.
 */
namespace RPGSuiteCloud {
	class S3UploadURL {

		public string UploadURL { get; set; }

		public string errorMessage { get; set; }

	}
}
