/*
 * Groups daily event rewards under an int key. Each Day gives a reward type, a linked id and a
 * count.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

public class EventDailyTable : object
{
    public Dictionary<int, List<Day>> Data
	{
		get;
		set;
	}

    public class Day
    {
        public int Id { get; set; }
        /// <summary>
        /// The reward type is read from the enum's name in JSON.
        /// </summary>
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        public ItemType RewardType { get; set; }

        public int Link_Id { get; set; }

        public int Count { get; set; }
    }
}
