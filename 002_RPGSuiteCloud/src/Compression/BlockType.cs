/*
 * Fixes the three block kinds to the numbers 0, 1 and 2.
 */
namespace RPGSuiteCloud.Compression
{
	internal enum BlockType
	{
		Uncompressed = 0,
		Static = 1,
		Dynamic = 2,
	}
}
