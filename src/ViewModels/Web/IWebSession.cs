/*
 * A web session has a read-only id and a renamable name.
 */
namespace BelveNex.Recorder.Core.ViewModels.Web
{
    public interface IWebSession
    {
        string SessionId { get; }

        string SessionName { get; set; }
    }
}
