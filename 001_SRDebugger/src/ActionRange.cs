/*
 * Maps each TalentRangeBands value to a display title, a text description of the distance span,
 * the span's upper bound in metres and an ordinal index from 0 to 9. allRanges holds one prebuilt
 * instance per band, in index order. A value the switch does not list logs an error and falls back
 * to the Planetary data.
 */
using com.torbelio.Traveller.DataModel;
using static com.torbelio.Traveller.DataModel.TalentRangeBands;
using System;
using UnityEngine;

public struct ActionRange
{
    public readonly string description;
    public readonly int index;
    public readonly int rangeInMeters;
    public readonly string title;

    /// <summary>
    /// Every branch assigns all four readonly fields. rangeInMeters is the top of the band, not its
    /// start: Medium covers 10-50 metres, so it gets rangeInMeters 50 and index 3.
    /// </summary>
    public ActionRange(TalentRangeBands fromEngineModel)
    {
        switch (fromEngineModel)
        {
            case Personal:
                title = "Personal";
                description = "Less than one metre";
                rangeInMeters = 1;
                index = 0;
                break;

            case Close:
                title = "Close";
                description = "1-5 meters";
                rangeInMeters = 5;
                index = 1;
                break;

            case Short:
                title = "Short";
                description = "5-10 meters";
                rangeInMeters = 10;
                index = 2;
                break;

            case Medium:
                title = "Medium";
                description = "10-50 meters";
                rangeInMeters = 50;
                index = 3;
                break;

            case Long:
                title = "Long";
                description = "50-250 meters";
                rangeInMeters = 250;
                index = 4;
                break;

            case VeryLong:
                title = "Very Long";
                description = "250-500 meters";
                rangeInMeters = 500;
                index = 5;
                break;

            case Distant:
                title = "Distant";
                description = "500-5,000 meters";
                rangeInMeters = 5000;
                index = 6;
                break;

            case VeryDistant:
                title = "Very Distant";
                // From this band on, the description switches to kilometres while rangeInMeters
                // stays in metres, so 500 km is stored as 500000.
                description = "5-500 kilometers";
                rangeInMeters = 500000;
                index = 7;
                break;

            case Continental:
                title = "Continental";
                description = "500-5,000 kilometers";
                rangeInMeters = 5000000;
                index = 8;
                break;

            // Planetary shares its branch with default, so an unlisted enum value still produces a
            // fully assigned struct. The error is logged only when the value really is not
            // Planetary.
            case Planetary:
            default:
                if (fromEngineModel != Planetary)
                {
                    Log.Error("undefined Talent Range Band: " + fromEngineModel.ToString());
                }
                title = "Planetary";
                description = "5,000-50,000 kilometers";
                rangeInMeters = 50000000;
                index = 9;
                break;
        }
    }

    /// <summary>
    /// Entries are listed in the same order as the index values set in the constructor, so
    /// allRanges[i].index == i. Reordering this list or the switch breaks lookups by index.
    /// </summary>
    public static readonly ActionRange[] allRanges = new ActionRange[]
    {
        new ActionRange(Personal),
        new ActionRange(Close),
        new ActionRange(Short),
        new ActionRange(Medium),
        new ActionRange(Long),
        new ActionRange(VeryLong),
        new ActionRange(Distant),
        new ActionRange(VeryDistant),
        new ActionRange(Continental),
        new ActionRange(Planetary)
     };
}
