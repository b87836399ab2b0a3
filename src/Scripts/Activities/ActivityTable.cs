/*
 * Loads timed activities from table rows and answers whether each one is running and what bonus it
 * gives. ActivityTable makes one ActivityEntry per row key, the entry fills itself in _Update, and
 * callers look it up by ID for isOpen or the rate values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum ActivityType
{
	StaminaReduce = 1,
	ItemDropLuck = 2,
	CardDropLuck = 3,
	CoinDropLuck = 4,
	MaterialLuck = 5,
	SkillUpLuck = 6,
	WorldOpen = 7,
	GachaOpen = 8
}

public class ActivityEntry : GUtTableEntry
{
	public int activityID;
	public ActivityType activityType;

	public DateTime startTime = DateTime.MinValue;
	public DateTime endTime = DateTime.MinValue;

	public int startHour;
	public int endHour;

	public int[] param = new int[3];

	public readonly Dictionary<DayOfWeek, bool> days = new Dictionary<DayOfWeek, bool>{
		{DayOfWeek.Sunday, false},
		{DayOfWeek.Monday, false},
		{DayOfWeek.Tuesday, false},
		{DayOfWeek.Wednesday, false},
		{DayOfWeek.Thursday, false},
		{DayOfWeek.Friday, false},
		{DayOfWeek.Saturday, false}
	};

	public string bonusName
	{
		get
		{
			if (!CDaemon<CommonData>.isQuitting)
			{
				switch (activityType)
				{
					case ActivityType.StaminaReduce:
						return CDaemon<CommonData>.Instance.UIContent(22004);
					case ActivityType.ItemDropLuck:
						return CDaemon<CommonData>.Instance.UIContent(22005);
					case ActivityType.CardDropLuck:
						return CDaemon<CommonData>.Instance.UIContent(22006);
					case ActivityType.CoinDropLuck:
						return CDaemon<CommonData>.Instance.UIContent(22007);
				}
			}

			return string.Empty;
		}
	}

	public int worldID
	{
		get
		{
			switch (activityType)
			{
				case ActivityType.StaminaReduce:
				case ActivityType.ItemDropLuck:
				case ActivityType.CardDropLuck:
				case ActivityType.CoinDropLuck:
				case ActivityType.WorldOpen:
					return param[/*[WorldID]*/0];
				default:
					return 0;
			}
		}
	}

	public string worldName
	{
		get
		{
			if (!CDaemon<CommonData>.isQuitting
			    && CDaemon<CommonData>.Instance.WorldMapName.Entries.ContainsKey(worldID))
			{
				return CDaemon<CommonData>.Instance.WorldMapName.Entries[worldID].Name;
			}

			return string.Empty;
		}
	}

	public float staminaReduceRate
	{
		get
		{ 
			// Param 1 is the share taken off, in hundredths of a percent: 2500 gives 1 - 0.25 =
			// 0.75. Every other type gives 1, so stamina stays unchanged.
			return activityType == ActivityType.StaminaReduce ? (1.0f - param[/*[StaminaReduceRate]*/1] / 10000.0f) : 1.0f; 
		}
	}

	public int skillUpRate
	{
		get
		{ 
			return activityType == ActivityType.SkillUpLuck ? param[/*[SkillUpRate]*/1] : 0; 
		}
	}

	public float coinDropRate
	{
		get
		{ 
			// Param 1 is the multiplier times 10000, so 15000 gives 1.5. Other types leave coins
			// at 1.
			return activityType == ActivityType.CoinDropLuck ? param[/*[CoinUpRate]*/1] / 10000.0f : 1.0f; 
		}
	}

	public bool isCycle
	{
		get
		{
			foreach (var day in days)
			{
				if (day.Value)
				{
					return true;
				}
			}

			return false;
		}
	}

	public bool isOpen
	{
		get
		{
			var now = DateTime.Now;
			
			return isCycle
				? days[now.DayOfWeek] && startHour <= now.Hour && now.Hour < endHour
				: startTime <= now && now < endTime;
		}
	}

	public int GetStaminaReduce(int stamina)
	{
		// The result is truncated toward zero: 20 stamina at 0.75 gives 15, and 7 at 0.75 gives 5.
		return (int)(stamina * staminaReduceRate);
	}

	public int GetCoinDrop(int coin)
	{
		return (int)(coin * coinDropRate);
	}

	public override void _Update(string[] data)
	{
		activityID = ToInt32(data, 0, 0);
		activityType = (ActivityType)ToInt32(data, 1, 0);

		for(int pi = 0; pi < 3; ++pi)
		{
			int v = ToInt32(data, pi + 2);
			// Only positive values are stored, so a zero or negative value leaves the slot as it
			// was, which is 0 for a new entry.
			if (v > 0)
			{
				param[pi] = v;
			}
		}

		// Column 5 lists days as colon-separated numbers, 1 to 6 for Monday to Saturday and 7 for
		// Sunday, so "1:3:7" sets Monday, Wednesday and Sunday. Empty pieces, non-numbers, 0 and
		// values above 7 are skipped.
		foreach (var day in data[5].Split(':'))
		{
			if (string.IsNullOrEmpty(day))
			{
				continue;
			}

			int value;
			if (int.TryParse(day, out value))
			{
				if (value == 7)
				{
					days[DayOfWeek.Sunday] = true;
				}
				else if (value > 0 && value < 7)
				{
					days[(DayOfWeek)value] = true;
				}
			}
		}

		// The weekday result decides how columns 6 and 7 are read: as hours, or as DateTime.Parse
		// date strings, which throw on text that does not parse.
		if (isCycle)
		{
			startHour = ToInt32(data, 6);
			endHour = ToInt32(data, 7);
		}
		else
		{
			startTime = DateTime.Parse(data[6]);
			endTime = DateTime.Parse(data[7]);
		}
	}
}

public class ActivityTable : GUtTableLoader
{
	public readonly Dictionary<int, ActivityEntry> Entries = new Dictionary<int, ActivityEntry>();

	public ActivityEntry this[int activityID]
	{
		get { return IsActivityExist(activityID) ? Entries[activityID] : null; }
	}

	public bool IsActivityExist(int activityID)
	{
		return Entries.ContainsKey(activityID);
	}

	public bool IsActivityOpen(int activityID)
	{
		return IsActivityExist(activityID) ? this[activityID].isOpen : false;
	}

	protected override GUtTableEntry _MakeEntry(int key)
	{
		if (Entries.ContainsKey(key))
		{
			// A repeated ID keeps the first entry in Entries. The later row only logs this
			// warning.
			Debug.LogWarning("duplicated activity\nactivity id: " + key);

			return null;
		}

		var entry = new ActivityEntry();
		Entries.Add(key, entry);
		return entry;
	}
}
