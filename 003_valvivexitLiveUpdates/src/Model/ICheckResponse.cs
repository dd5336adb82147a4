/*
 * Update-check result: status, message, download link and a behavior string.
 */
namespace valvivex.it.LiveUpdates.Model
{
    public interface ICheckResponse
    {
        CheckStatus Status { get; set; }
        string Message { get; set; }
        string Link { get; set; }
        string Behavior { get; set; }
    }
}
