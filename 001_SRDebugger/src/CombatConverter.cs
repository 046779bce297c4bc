/*
 * Translates between the minor and major combat actions picked in the UI and one combined action
 * list, using two fixed lookup tables built once in the static constructor. ConvertActions maps
 * the minor actions first and the major ones after, so the output keeps that order. The two
 * reverse methods keep only the actions that appear as values in their own table and skip the
 * rest.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel;

public static class CombatConverter
{
	private static Dictionary<CombatMinorAction, CombatActions> minorPairs;
	private static Dictionary<CombatMajorAction, CombatActions> majorPairs;

	static CombatConverter()
	{
		minorPairs = new Dictionary<CombatMinorAction, CombatActions>();

		minorPairs.Add(CombatMinorAction.Draw,					CombatActions.DrawHolster);
		minorPairs.Add(CombatMinorAction.Reload,				CombatActions.Reload);
		minorPairs.Add(CombatMinorAction.Aim,					CombatActions.Aim );

		minorPairs.Add(CombatMinorAction.Move,					CombatActions.Step);
		minorPairs.Add(CombatMinorAction.Misc,					CombatActions.OtherMinor);
		minorPairs.Add(CombatMinorAction.StandCrouchLieProne	, CombatActions.Prone);

		majorPairs = new Dictionary<CombatMajorAction, CombatActions>();

		majorPairs.Add(CombatMajorAction.ATTACK, 	CombatActions.Attack);
		majorPairs.Add(CombatMajorAction.EQUIPMENT, CombatActions.Equipment);
		majorPairs.Add(CombatMajorAction.SKILL,		CombatActions.Skill);
		majorPairs.Add(CombatMajorAction.MISC,		CombatActions.OtherMajor);
	}

	public static List<CombatActions> ConvertActions(List<CombatMinorAction> minorActions, List<CombatMajorAction> majorActions)
	{
		var result = new List<CombatActions>();

		foreach(var minorAction in minorActions)
		{
			// An action that is not a key in the table makes the indexer throw
			// KeyNotFoundException.
			result.Add( minorPairs[minorAction] );
		}

		foreach(var majorAction in majorActions)
		{
			result.Add( majorPairs[majorAction] );
		}

		return result;
	}

	public static List<CombatMinorAction> ConvertMinorActions(List<CombatActions> actions)
	{
		var result = new List<CombatMinorAction>();

		foreach(var action in actions)
		{
			if ( minorPairs.ContainsValue(action) == true )
			{
				// ContainsValue and First each scan the table linearly, and the values in each
				// table are distinct, so First finds the one matching key.
				var key = minorPairs.First(pair => pair.Value == action).Key;
				result.Add(key);
			}
		}

		return result;
	}

	public static List<CombatMajorAction> ConvertMajorActions(List<CombatActions> actions)
	{
		var result = new List<CombatMajorAction>();

		foreach(var action in actions)
		{
			if ( majorPairs.ContainsValue(action) == true )
			{
				var key = majorPairs.First(pair => pair.Value == action).Key;
				result.Add(key);
			}
		}

		return result;
	}

}
