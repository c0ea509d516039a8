/*
 * Declares the asynchronous user contract: list queries through a ViewQuerySelectionObject, single
 * UserDetailsObject lookups, a username and password login returning bool, and login history for a
 * given user.
 */
using welleDex.Shared.DataService;
using welleDex.Shared.Model;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace welleDex.Shared.Interfaces
{
    public interface IUserDetailsDataService
    {        
        Task<IEnumerable<UserDetailsObject>> GetAllUsers(ViewQuerySelectionObject queryItem);
        Task<UserDetailsObject> GetUserDetailsForID(string objId);
        Task<UserDetailsObject> GetUserDetailsWithId(string objId);
        Task<bool> PerformUserLogin(string username,
                                    string password);
        Task<IEnumerable<UserLoginHistoryObject>> GetLoginHistoryForUser(UserDetailsObject user);

        Task<IEnumerable<UserDetailsObject>> GetAllUsersForPush(ViewQuerySelectionObject config);

        /// <summary>
        /// The two Telegram lookups differ by key type: a long id here and a string number in the
        /// next method.
        /// </summary>
        Task<UserDetailsObject> GetUserDetailsForTelegramId(long telegramId);
        Task<UserDetailsObject> GetUserDetailsForTelegramNumber(string telegramNumber);
    }
}
