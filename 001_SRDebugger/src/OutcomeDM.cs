/*
 * Holds an Outcome and passes its name through for display.
 */
using com.torbelio.Traveller.DataModel;

public class OutcomeDM
{
    private Outcome _outcome;

    public string Name { get { return _outcome.Name; } }
    public string Description { get { return _outcome.Name; } }

    public OutcomeDM(Outcome outcome)
    {
        _outcome = outcome;
    }
}
