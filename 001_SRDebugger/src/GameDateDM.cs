/*
 * Wraps a GameDate, exposing its imperial day and year. SetDate writes both values and then
 * notifies the callback supplied at construction.
 */
using UnityEngine;
using UnityEngine.Events;

public class GameDateDM
{

    private readonly UnityAction changeObserver;
    public int ImperialDay { get { return _gameDate.ImperialDay; } }
    public int ImperialYear { get { return _gameDate.ImperialYear; } }

    private readonly com.torbelio.Traveller.DataModel.GameDate _gameDate;
    public GameDateDM(com.torbelio.Traveller.DataModel.GameDate gameDate, UnityAction callWhenChanged)
    {
        _gameDate = gameDate;
        changeObserver = callWhenChanged;
    }

    public void SetDate(int year, int day)
    {
        _gameDate.ImperialDay = day;
        _gameDate.ImperialYear = year;
        changeObserver?.Invoke();
    }

    public override string ToString()
    {
        return _gameDate.ToString();
    }

    /// <summary>
    /// Advances through NextDay without invoking the change callback, so listeners hear only about
    /// SetDate calls.
    /// </summary>
    public void IncrementByDay()
    {
        _gameDate.NextDay();
    }
}
