using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("ClockingRecordsHistory")]
    public class ClockingRecordsHistoryObject : ParseObject
    {
    }
}
