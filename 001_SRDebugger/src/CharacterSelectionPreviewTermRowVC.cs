/*
 * Shows one career term in a preview row: number, branch, title, rank and comma-separated benefit
 * and event names. A null term clears every field.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;

public class CharacterSelectionPreviewTermRowVC : MonoBehaviour
{
	[SerializeField] private Text _term;
	[SerializeField] private Text _branch;
	[SerializeField] private Text _title;
	[SerializeField] private Text _rank;
	[SerializeField] private Text _benefits;
	[SerializeField] private Text _events;

	public void Setup(Term term)
    {
    	if (term != null)
    	{
    		_term.text = term.term.ToString();
    		_branch.text = term.specializationName;
    		_title.text = term.title;
    		_rank.text = term.rank.ToString();

    		var benefitNames = string.Empty;
    		// Names are joined with ", " between them but not after the last; benefits A, B and C
    		// give "A, B, C", and an empty list gives empty text.
    		for (int i = 0; i < term.benefits.Count; i++)
    		{
    			benefitNames += term.benefits[i].Name;

    			if (i < term.benefits.Count-1)
    				benefitNames += ", ";
    		}
    		_benefits.text = benefitNames;

    		var eventNames = string.Empty;
    		for (int i = 0; i < term.events.Count; i++)
    		{
    			eventNames += term.events[i].Name;

    			if (i < term.events.Count-1)
    				eventNames += ", ";
    		}
    		_events.text = eventNames;
    	}
    	else
    	{
    		_term.text = string.Empty;
    		_branch.text = string.Empty;
    		_title.text = string.Empty;
    		_rank.text = string.Empty;
    		_benefits.text = string.Empty;
    		_events.text = string.Empty;
    	}
    }
}
