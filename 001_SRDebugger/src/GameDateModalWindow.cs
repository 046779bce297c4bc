/*
 * Lets the user edit the character's current imperial date as a year and a day. Awake binds to the
 * shared data model's character, fills both fields from its date and wires the buttons. The plus
 * and minus buttons only change the text fields. The model changes only when Apply parses and
 * range-checks both fields, then calls SetDate. Cancel reloads the fields from the model, so edits
 * that were not applied are dropped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller;

public class GameDateModalWindow : ModalWindowInstant
{
	/// <summary>
	/// Upper bound for the year, inclusive: ChangeYearValue clamps to it and Apply rejects anything
	/// above it.
	/// </summary>
	private readonly int maxYears = 99999;
	private readonly int maxDays = 356; //Imperial Date uses 356 day per Year
	[SerializeField]
	private InputField _yearInput;
	[SerializeField]
	private Button _yearPlusBtn;
	[SerializeField]
	private Button _yearMinusBtn;
	[SerializeField]
	private InputField _dayInput;
	[SerializeField]
	private Button _dayPlusBtn;
	[SerializeField]
	private Button _dayMinusBtn;
	[SerializeField]
	private Button _apply;
	[SerializeField]
	private Button _cancel;

	private _scripts.data_source.data_models.CharacterDM data;

	protected override void Awake()
	{
		base.Awake();
		IDataModel dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
		data = dataModel.Character;
		Refresh();


		_apply.onClick.AddListener(() =>
		{
			int dayValue;
			// Day is checked before year, so when both are bad only the day hint shows. A failed
			// check returns without touching the model and leaves the window open.
			if (!int.TryParse(_dayInput.text, out dayValue) || dayValue < 0 || dayValue > maxDays)
			{
				ShowProblem("Wrong day value, Imperial Years are 356 days long.");
				return;
			}

			int yearValue;
			if (!int.TryParse(_yearInput.text, out yearValue) || yearValue < 0 || yearValue > maxYears)
			{
				ShowProblem("Wrong year value, Imperial Callendar starts in year 0 and ends at year 99999");
				return;
			}

			data.CurrentDate.SetDate(yearValue, dayValue);
			data.ForceModelUpdatedMessage();
			CloseWindow();
		});
		_cancel.onClick.AddListener(() =>
		{
			Refresh();
			CloseWindow();
		});

		_dayPlusBtn.onClick.AddListener(() =>
		{
			ChangeDayValue(true);
		});
		_dayMinusBtn.onClick.AddListener(() =>
		{
			ChangeDayValue(false);
		});
		_yearPlusBtn.onClick.AddListener(() =>
		{
			ChangeYearValue(true);
		});
		_yearMinusBtn.onClick.AddListener(() =>
		{
			ChangeYearValue(false);
		});
	}

	

	private void ChangeDayValue(bool isToIncrease)
	{
		int valueToSet = ValueOfField(_dayInput) + (isToIncrease ? 1 : -1);
		// Wraps across year ends: day 356 plus one becomes day 0 of the next year, and day 0 minus
		// one becomes day 356 of the previous year.
		if (valueToSet > maxDays)
		{
			valueToSet = 0;
			ChangeYearValue(true);
		}
		else if (valueToSet < 0)
		{
			valueToSet = maxDays;
			ChangeYearValue(false);
		}
		_dayInput.text = valueToSet.ToString();
	}

	private void ChangeYearValue(bool isToIncrease)
	{
		int valueToSet = ValueOfField(_yearInput) + (isToIncrease ? 1 : -1);
		// Clamped to 0..maxYears. At year 0, a day wrap below 0 still sets day 356 but leaves the
		// year at 0.
		_yearInput.text = Mathf.Clamp(valueToSet, 0, maxYears).ToString();
	}

	private int ValueOfField(InputField field)
	{
		int valueAsInt = 0;

		// Non-numeric text, an empty field included, counts as 0, so pressing plus on such a field
		// gives 1.
		if (!int.TryParse(field.text, out valueAsInt))
		{
			Log.Warning("probably should tell user something that those needs to be digits only");
			return 0;
		}

		return valueAsInt;
	}

	public void Refresh()
	{
		 _yearInput.text = data.CurrentDate.ImperialYear.ToString();
		 _dayInput.text = data.CurrentDate.ImperialDay.ToString();
	}
	private void ShowProblem(string msg) {
		System.Action<ModalWindow> action = delegate (ModalWindow window) {
			(window as HintModalWindow).Setup (HintIcon.Yellow, msg);
		};
		Locator.L.Request (new ReqNavigationManager ()).ShowModalWindow (ModalID.HINT, action, ModalWindowMode.ON_TOP);
	}
}
