/*
 * Holds a Race and passes its name, description and notes straight through.
 */
using com.torbelio.Traveller.DataModel;

public class RaceDM
{
    private Race _race;

    public string Name { get { return _race.Name; } }
    public string Description { get { return _race.Description; } }
    public string Notes { get { return _race.Notes; } }

    public RaceDM(Race race)
    {
        _race = race;
    }
}
