/*
 * Presents one career term record as display strings, turning a null title or notes into an empty
 * string. The two text methods flatten benefits and events into one string each, and the static
 * UpdateTerm writes edited strings back into a Term.
 */
using com.torbelio.Traveller.DataModel;

public class TermDM
{
    #region Data
    public string Name { get { return Term.careerName; } }

    public string Description { get { return Term.careerName; } }

    public string Assignment { get { return Term.specializationName; } }

    public int Number { get { return Term.term; } }

    public string Notes { get { return Term.Notes??string.Empty; } }

    public string Rank { get { return Term.rank.ToString(); } }

    public string Title { get { return Term.title ?? string.Empty; } }

    public Term Term { get; private set; }
    #endregion Data

    #region Constructors
    public TermDM(Term term)
    {
        Term = term;
    }

    /// <summary>
    /// Joins benefit names with ", " and adds no trailing separator; an empty list gives an empty
    /// string.
    /// </summary>
    public string OutcomesAsText()
    {
        string outcomes = string.Empty;
        for (int i = 0; i < Term.benefits.Count; i++)
        {
            Outcome b = Term.benefits[i];
            outcomes += b.Name;

            if (i < Term.benefits.Count - 1)
            {
                outcomes += ", ";
            }
        }
        return outcomes;
    }

    public string EventsAsText()
    {        
        string events = string.Empty;
        for (int i = 0; i < Term.events.Count; i++)
        {
            Event termEvent = Term.events[i];

            events += termEvent.ToString();

            if (i < Term.events.Count - 1)
            {
                events += "\n";
            }
        }
        return events;
    }


    /// <summary>
    /// Rank text that fails to parse becomes 0. Outcomes and events each become at most one entry,
    /// with the whole text as both name and description, so "A, B" from OutcomesAsText comes back
    /// as one outcome named "A, B". Empty text clears the list.
    /// </summary>
    public static void UpdateTerm(Term term, int number, string name, string assignment, string title, string rank, string outcomes, string events, string notes)
    {
        term.term = number;
        term.careerName = name;
        term.specializationName = assignment;
        term.title = title;
        int r = 0;
        int.TryParse(rank, out r);
        term.rank = r;

        term.benefits.Clear();
        if (!string.IsNullOrEmpty(outcomes)) term.benefits.Add(new Outcome(outcomes, outcomes));

        term.events.Clear();
        if (!string.IsNullOrEmpty(events))
        {
            var e = new Event(events, events);
            term.events.Add(e);
        }

        term.Notes = notes;
    }
    #endregion
}
