/*
 * Result codes for SDK API calls: zero is success, errors start at 100.
 */
namespace Beltelio.Lobi.SDK
{
	public enum APIStatusCode
	{
		Success = 0,
		NetworkError = 100,
		ResponseError,
		FatalError,
	}
}
