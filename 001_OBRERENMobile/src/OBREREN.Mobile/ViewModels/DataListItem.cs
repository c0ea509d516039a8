/*
 * A title-and-value row for a data list, whose text colour is chosen from the value.
 */
namespace OBREREN.Mobile.ViewModels
{
	public class DataListItem
	{
		public string ItemTitle { get; set; }

        public string ItemValue { get; set; }

        public int Idx { get; set; }

        public bool UseValueTextColor { get; set; }

        public string ValueTextColor
        {
            get
            {
                // Red only when colouring is on and ItemValue parses as a positive integer: "3"
                // gives #ff5252, while "0", "-1", "2.5" or null give blue.
                if (UseValueTextColor)
                {
                    int temp;
                    int.TryParse(ItemValue, out temp);
                    if (temp > 0)
                    {
                        return "#ff5252";
                    }
                    return "#2196F3";
                }
                return "#2196F3";
            }
        }
    }
}
