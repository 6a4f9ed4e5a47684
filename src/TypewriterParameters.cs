/*
 * Cinematic popup parameters holding three localized text fields, place, date and hour, plus a
 * corner display mode. The index methods let callers loop over the fields generically. Indices 0,
 * 1 and 2 map to place, date and hour in that order, and any other index throws
 * ArgumentOutOfRangeException.
 */
using ALSATO;
using ELRENOR;
using System;
using UnityEngine;

public class TypewriterParameters : CinePopupParameters
{
    [LocalizedText]
    public string place;

    [LocalizedText]
    public string date;

    [LocalizedText]
    public string hour;

    public enum DisplayMode { DownLeft, DownRight, UpLeft, UpRight }

    [Space]
    public DisplayMode displayMode;

    /// <summary>
    /// The count matches the three indices handled by the switch methods below.
    /// </summary>
    public int fieldCount => 3;

    /// <summary>
    /// Returns the field's member name, so index 1 yields "date".
    /// </summary>
    public string GetFieldName(int fieldIndex)
    {
        switch (fieldIndex)
        {
            case 0: return nameof(place);
            case 1: return nameof(date);
            case 2: return nameof(hour);
            default:
                throw new ArgumentOutOfRangeException(nameof(fieldIndex));
        }
    }

    public void SetFieldValue(int fieldIndex, string value)
    {
        switch (fieldIndex)
        {
            case 0: place = value; break;
            case 1: date = value; break;
            case 2: hour = value; break;
            default:
                throw new ArgumentOutOfRangeException(nameof(fieldIndex));
        }
    }

    public string GetFieldValue(int fieldIndex)
    {
        switch (fieldIndex)
        {
            case 0: return place;
            case 1: return date;
            case 2: return hour;
            default:
                throw new ArgumentOutOfRangeException(nameof(fieldIndex));
        }
    }
}
