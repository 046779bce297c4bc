/*
 * Displays one character attribute as a row: its abbreviation, value and signed modifier, with an
 * optional slashed total/base pair when the attribute is injured or augmented. Setup picks the
 * attribute type and refreshes. UpdateView reads the attribute from DataModel.Character and shows
 * placeholders with a disabled look when it is not found. SetColors drives the ColoredItemVC parts
 * from value, injury and bonus. When the owning list enables dragging, pressing the row shows and
 * fills the DraggableAttributeVC and passes true to OnPointerDownCallback; releasing drops it and
 * passes false.
 */
using System;
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

	public class AttributeVC : UpdatableVC
	{
		public int RawModifier { get; protected set; }
		public Attr Type;
		public Text Abbreviature;
		public Text Value;
		public GameObject SlashedObject;
		public Text FirstSlashedValue;
		public Text SecondSlashedValue;
		public Text Modifier;
		public GameObject RemoveAttributeButton;
		public ColoredItemVC ValueColoredItem;
		public ColoredItemVC ModifierColoredItem;
		public ColoredItemVC DecorationColoredItem;

		[SerializeField] private bool _disabledOnNone;

		public Action<bool> OnPointerDownCallback { get; set; }

		[SerializeField] private DraggableAttributeVC _draggableAttribute;
		private bool _draggingEnabled;

        protected override void Awake()
        {
            base.Awake();
			// Dragging starts off; only EnableDragging turns it on.
			_draggingEnabled = false;
        }

        public void Setup(Attr newType)
		{
			Type = newType;
			// A row left disabled by a removed or missing attribute is enabled again; UpdateView
			// disables it once more when the new attribute is missing too.
			SetDisabled(false);
			UpdateView();
		}

		/// <summary>
		/// Clears the row to placeholders and sets Type to Attr.Non; RawModifier and the colour
		/// states are left as they were.
		/// </summary>
		public void RemoveAttribute()
		{
			Abbreviature.text = "NONE";
			Value.text = "–";
			Modifier.text = "–";
			if (SlashedObject != null)
				SlashedObject.SetActive(false);
			SetDisabled(true);
			Type = Attr.Non;
			return;
		}

		public override void UpdateView()
		{
			base.UpdateView();
            // A row whose own GameObject is inactive is left unchanged, so Setup on such a row
            // only sets Type and re-enables the coloured items.
            if(!gameObject.activeSelf) 
                return;

            AttributeDM attribute = DataModel.Character.FindAttribute(Type);
			if (attribute == null)
			{
				Abbreviature.text = "NONE";
				Value.text = "–";
				Modifier.text = "–";
				if (SlashedObject != null)
					SlashedObject.SetActive(false);
				SetDisabled(true);
			}
			else
			{
				Abbreviature.text = Type.ToString().ToUpper();
				if (SlashedObject != null)
				{
					// With injury or augmentation the total and base show as a pair, e.g.
					// TotalValue 7 and BaseValue 9 give "7" and "/9"; otherwise only the raw value
					// shows.
					if (attribute.Injury != 0 || attribute.Augumentation != 0)
					{
						Value.gameObject.SetActive(false);
						SlashedObject.SetActive(true);
						FirstSlashedValue.text = attribute.TotalValue.ToString();
						SecondSlashedValue.text = "/" + attribute.BaseValue;
					}
					else
					{
						SlashedObject.SetActive(false);
						Value.gameObject.SetActive(true);
						Value.text = attribute.RawAttribute.Value.ToString();
					}
				}
				else
				{
					Value.text = attribute.RawAttribute.Value.ToString();
				}

				RawModifier = attribute.Modifier;
				Modifier.text = X_General.ToSignedString(RawModifier);
				UpdateColors();
			}
			return;
		}

		protected virtual void UpdateColors()
		{
			var attribute = DataModel.Character.FindAttribute(Type);
			// Injury is derived as base minus total: base 9 and total 7 give 2, so the injured
			// colouring applies; base 9 and total 11 give -2, which counts as uninjured, and the
			// bonus comes from Augumentation.
			SetColors(attribute.TotalValue, attribute.BaseValue - attribute.TotalValue, attribute.Augumentation);
			return;
		}

		protected void SetColors(int attrValue, int injury, int bonus)
		{
			Debug.Log("SetColors: " + Type + " = " + attrValue + " / " + injury + " / " + bonus);
			// Any injury turns the colouring off, and turns on the highlight only when the value
			// is at or below zero. With no injury the colouring is on, and a positive bonus turns
			// the slashed total green; otherwise the slashed total takes the value's colour.
			if (injury > 0)
			{
				if (attrValue <= 0)
				{
					ValueColoredItem.SetHighlighted(true);
					ModifierColoredItem.SetHighlighted(true);
					if (DecorationColoredItem != null)
						DecorationColoredItem.SetHighlighted(true);

				} else
				{
					ValueColoredItem.IsOn = false;
					ModifierColoredItem.IsOn = false;
					if (DecorationColoredItem != null)
						DecorationColoredItem.IsOn = false;
				}
				if (SlashedObject != null)
					FirstSlashedValue.color = Value.color;
			}
			else
			{
				ValueColoredItem.IsOn = true;
				ModifierColoredItem.IsOn = true;
				if (DecorationColoredItem != null)
					DecorationColoredItem.IsOn = true;
				if (SlashedObject != null && bonus > 0)
					FirstSlashedValue.color = UIColorValues.Color(UIColor.GREEN);
				else if (SlashedObject != null)
					FirstSlashedValue.color = Value.color;
			}
			return;
		}

		public void OnPointerDown()
		{
			if (_draggingEnabled)
			{
				_draggableAttribute.gameObject.SetActive(true);
				_draggableAttribute.Setup(this);
				// OnPointerDownCallback must be set before dragging is enabled, since it is called
				// without a null check.
				OnPointerDownCallback(true);
			}
		}

		public void OnPointerUp()
		{
			if (_draggingEnabled)
			{
				_draggableAttribute.Drop();
				OnPointerDownCallback(false);
			}
		}

		public void EnableDragging(bool enable)
		{
			_draggingEnabled = enable;
		}

		/// <summary>
		/// DecorationColoredItem is optional; the value and modifier items are required.
		/// </summary>
		public virtual void SetDisabled(bool disabled)
		{
			ValueColoredItem.SetDisabled(disabled);
			ModifierColoredItem.SetDisabled(disabled);
			if (DecorationColoredItem != null)
				DecorationColoredItem.SetDisabled(disabled);
		}
	}
