/*
 * Declares one asynchronous send taking a UserDetailsObject, a title and a message, and returning
 * a bool.
 */
using welleDex.Shared.Model;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IPushNotificationService
    {
        Task<bool> SendPushNotificationMessage(UserDetailsObject user, string title, string message);
    }
}
