/*
 * One chart bar, made of a group key, the count of items in it and a readable day-range label.
 */
namespace OBREREN.Mobile.ViewModels
{
	public class DataGroupForChart
	{
		public string ItemName { get; set; }
        public int ItemCount { get; set; }

        public string DaysRangeName
        {
            get
            {
                // Maps the upper bound in ItemName to its range: "7" gives "3 - 7". Any other key,
                // null included, gives "Older than 40".
                switch(ItemName)
                {
                    case "2":
                        return "0 - 2";
                    case "7":
                        return "3 - 7";
                    case "40":
                        return "8 - 40";
                    default:
                        return "Older than 40";
                }
            }
        }

        public DataGroupForChart(string mode, int counted)
        {
            ItemName = mode;
            ItemCount = counted;
        }
    }
}
