/*
 * Decides which megapack offers are active and whether their markers and window should show, using
 * parallel per-megapack lists in ProgressCokies.progressGame. Every query except SetActiveWindow
 * first calls SetValues, which pads those lists to the configured megapack count and activates
 * each unbought megapack whose level threshold is reached, setting its close time. The queries
 * then read the lists, treating an offer as open while its close time lies ahead and as live while
 * it is also unbought.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

[Serializable]
public class SCRShowMegapacks : ScriptableObject
{
	/// <summary>
	/// One entry per megapack; index i here is also index i in the progress lists and in the
	/// MegaPack shop group's values.
	/// </summary>
	public List<Ids> megapacksLevel = new List<Ids>();

	[Serializable]
	public class Ids
	{
		public List<int> ids = new List<int>();
	}


	/// <summary>
	/// Returns, in order, the indices of megapacks that are active and whose close time is now or
	/// later; bought ones are included while active and open.
	/// </summary>
	public List<int> GetShowMegapack(int id)
	{
		var tempList = new List<int>();
		// Runs first so the progress lists are at least megapacksLevel.Count long before they are
		// indexed.
		SetValues();
		for(int i = 0; i < megapacksLevel.Count; ++i)
		{
			if(ProgressCokies.progressGame.ActiveMegapacks[i] && ProgressCokies.progressGame.TimeCloseMegaPack[i] >= DateTime.UtcNow)
			{
				tempList.Add(i);
			}
		}
		return tempList;
	}

	/// <summary>
	/// Activation happens once per megapack: once ActiveMegapacks[i] is true it is never reset
	/// here, so a running close time is not renewed.
	/// </summary>
	private void SetValues()
	{
		for(int i = 0; i < megapacksLevel.Count; ++i)
		{
			// Padding keeps existing values, so saved progress is preserved and only missing slots
			// get false or a default DateTime.
			if(ProgressCokies.progressGame.buyMegaPacks.Count <= i)
				ProgressCokies.progressGame.buyMegaPacks.Add(false);
			if(ProgressCokies.progressGame.ActiveMegapacks.Count <= i)
				ProgressCokies.progressGame.ActiveMegapacks.Add(false);
			if(ProgressCokies.progressGame.TimeCloseMegaPack.Count <= i)
				ProgressCokies.progressGame.TimeCloseMegaPack.Add(new DateTime());
			if(ProgressCokies.progressGame.showTapMegapack.Count <= i)
				ProgressCokies.progressGame.showTapMegapack.Add(false);
			if(ProgressCokies.progressGame.showWindowMegapack.Count <= i)
				ProgressCokies.progressGame.showWindowMegapack.Add(false);


			// The MegaPack group must exist and hold at least as many entries as megapacksLevel,
			// since values[i] is read when megapack i activates.
			SCRShopMagazine.PuschasesType tempType = ConfigLoader.NewShop.values.Find(w=>w.typeBuy == SCRShopMagazine.eTypePurchases.MegaPack);
			// Eligible when any listed threshold is at or below the won-level count: ids {5, 10}
			// with 7 won levels finds 5 at index 0. An empty ids list never activates.
			int ind = megapacksLevel[i].ids.FindIndex(w=>w <= ProgressCokies.levels.CountWonLevels);
			if (ind != -1 && !ProgressCokies.progressGame.buyMegaPacks[i] && !ProgressCokies.progressGame.ActiveMegapacks[i])
			{
				ProgressCokies.progressGame.ActiveMegapacks[i] = true;
				// AddDate is in hours: 24 closes the offer a day from now, while -1 puts the close
				// a thousand years ahead so it does not lapse in practice.
				ProgressCokies.progressGame.TimeCloseMegaPack[i] = tempType.values[i].AddDate == -1 ? 
					DateTime.UtcNow.AddYears(1000) : 
					DateTime.UtcNow.AddHours(tempType.values[i].AddDate);
			}
		}
	}

	/// <summary>
	/// True when some open unbought megapack exists while the tap-flag count differs from the
	/// active count, or when any open unbought megapack has under an hour left.
	/// </summary>
	public bool GetActiveUpperMarker()
	{
		SetValues();
		int ActiveCount = 0;
		int ShowCount = 0;
		bool inAddSpace = false;
		bool isGreen = false;
		bool inLastHource = false;
		for(int i = 0; i < ProgressCokies.progressGame.ActiveMegapacks.Count; ++i)
		{
			// ShowCount counts tap flags on every slot, active or not, so the test compares counts
			// rather than which slots are tapped: 2 active and 1 tapped gives 2 against 1.
			ActiveCount += ProgressCokies.progressGame.ActiveMegapacks[i] ? 1 : 0;
			ShowCount +=ProgressCokies.progressGame.showTapMegapack[i] ? 1 : 0;
			if(!inAddSpace)
				inAddSpace = ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow;
			if(!isGreen)
				isGreen = (ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow && !ProgressCokies.progressGame.buyMegaPacks[i]);
			// A close time 40 minutes away gives TotalHours of about 0.67, under 1; a closed or
			// bought megapack never counts.
			if(!inLastHource)
				inLastHource = (ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow && !ProgressCokies.progressGame.buyMegaPacks[i] && (ProgressCokies.progressGame.TimeCloseMegaPack[i] - DateTime.UtcNow).TotalHours < 1);
		}
		
		bool isMarker = ActiveCount == ShowCount || !inAddSpace ? false : isGreen;
		return isMarker || inLastHource;
	}

	/// <summary>
	/// True exactly when GetActiveUpperMarker would be true only because of the last-hour
	/// condition; when the ordinary marker applies, this returns false.
	/// </summary>
	public bool GetActiveUpperMarkerLastHource()
	{
		SetValues();
		int ActiveCount = 0;
		int ShowCount = 0;
		bool inAddSpace = false;
		bool isGreen = false;
		bool inLastHource = false;
		for(int i = 0; i < ProgressCokies.progressGame.ActiveMegapacks.Count; ++i)
		{
			ActiveCount += ProgressCokies.progressGame.ActiveMegapacks[i] ? 1 : 0;
			ShowCount +=ProgressCokies.progressGame.showTapMegapack[i] ? 1 : 0;
			if(!inAddSpace)
				inAddSpace = ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow;
			if(!isGreen)
				isGreen = (ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow && !ProgressCokies.progressGame.buyMegaPacks[i]);
			if(!inLastHource)
				inLastHource = (ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow && !ProgressCokies.progressGame.buyMegaPacks[i] && (ProgressCokies.progressGame.TimeCloseMegaPack[i] - DateTime.UtcNow).TotalHours < 1);
		}

		bool isMarker = ActiveCount == ShowCount || !inAddSpace ? false : isGreen;
		return isMarker ? false : inLastHource;
	}
	/// <summary>
	/// Copies the active flags into the window flags so GetActiveWindow's counts match; SetValues
	/// is not called, so the lists must already be padded.
	/// </summary>
	public void SetActiveWindow()
	{
		for(int i = 0; i < ProgressCokies.progressGame.ActiveMegapacks.Count; ++i)
		{
			ProgressCokies.progressGame.showWindowMegapack[i] = ProgressCokies.progressGame.ActiveMegapacks[i];
		}
	}
	/// <summary>
	/// Same test as the ordinary upper marker but against showWindowMegapack. Right after
	/// SetActiveWindow the counts match and this returns false until another megapack activates.
	/// </summary>
	public bool GetActiveWindow()
	{
		SetValues();
		int ActiveCount = 0;
		int ShowCount = 0;
		bool inAddSpace = false;
		bool isGreen = false;
		for(int i = 0; i < ProgressCokies.progressGame.ActiveMegapacks.Count; ++i)
		{
			ActiveCount += ProgressCokies.progressGame.ActiveMegapacks[i] ? 1 : 0;
			ShowCount +=ProgressCokies.progressGame.showWindowMegapack[i] ? 1 : 0;
			if(!inAddSpace)
				inAddSpace = ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow;
			if(!isGreen)
				isGreen = (ProgressCokies.progressGame.TimeCloseMegaPack[i] > DateTime.UtcNow && !ProgressCokies.progressGame.buyMegaPacks[i]);
		}
		return ActiveCount == ShowCount || !inAddSpace ? false : isGreen;
	}
	/// <summary>
	/// True as soon as any active megapack is still open and unbought; tap and window flags play no
	/// part.
	/// </summary>
	public bool GetActiveMarkerShop()
	{
		SetValues();
		for(int i = 0; i < ProgressCokies.progressGame.ActiveMegapacks.Count; ++i)
		{
			if(!ProgressCokies.progressGame.ActiveMegapacks[i])
				continue;
			if(ProgressCokies.progressGame.TimeCloseMegaPack[i] >= DateTime.UtcNow && 
				!ProgressCokies.progressGame.buyMegaPacks[i])
			{
				return true;
			}
		}
		return false;
	}
}
