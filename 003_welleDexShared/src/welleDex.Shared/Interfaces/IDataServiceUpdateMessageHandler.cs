/*
 * Declares a single callback that receives a total and a current count.
 */
namespace welleDex.Shared.Interfaces
{
    public interface IDataServiceUpdateMessageHandler
    {
        void SendUpdate(int total, int current);
    }
}
