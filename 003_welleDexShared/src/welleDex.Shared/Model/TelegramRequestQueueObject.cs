/*
 * Maps a Parse "TelegramRequestQueue" record holding a numeric Code and a Request text, each read
 * and written directly under the field of the same name.
 */
using Parse;

namespace welleDex.Shared.Model
{
    [ParseClassName("TelegramRequestQueue")]
    public class TelegramRequestQueueObject : ParseObject
    {
        [ParseFieldName("Code")]
        public long Code
        {
            get => GetProperty<long>("Code");
            set => SetProperty(value, "Code");
        }

        [ParseFieldName("Request")]
        public string Request
        {
            get => GetProperty<string>("Request");
            set => SetProperty(value, "Request");
        }
    }
}
