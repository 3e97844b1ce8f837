/*
 * Outcome codes for an API call; zero means success.
 */
namespace SyreBex.Api
{
    public enum ApiResultCode
    {
        Success = 0,
        Failed = 1,
        ServerRejected = 2
    }
}
