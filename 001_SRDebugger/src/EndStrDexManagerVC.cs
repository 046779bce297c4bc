using UnityEngine;
using com.torbelio.DCS.UI;
using UnityEngine.UI;
using System;
using com.torbelio.Traveller.DataModel;

/// <summary>
/// Base for panels that spread a value across Strength, Endurance and Dexterity. Subclasses fill in
/// OnAttributeToggle and CheckStates.
/// </summary>
public class EndStrDexManagerVC : UpdatableVC
{    
    /// <summary>
    /// The strenght attribute.
    /// </summary>
    public AttributeToggleVC StrAttribute;
    
    /// <summary>
    /// The endurance attribute.
    /// </summary>
    public AttributeToggleVC EndAttribute;

    /// <summary>
    /// The dexterity attribute.
    /// </summary>
    public AttributeToggleVC DexAttribute;
    
    /// <summary>
    /// The value.
    /// </summary>
    [SerializeField]
    protected Text _value;

    /// <summary>
    /// The apply button.
    /// </summary>
    [SerializeField]
    protected ColoredSelectableVC _applyBtn;

    /// <summary>
    /// The cancel button.
    /// </summary>
    [SerializeField]
    protected ColoredSelectableVC _cancelBtn;  
    
    protected bool _isDamaging;
    
    /// <summary>
    /// Gets the raw value.
    /// </summary>
    /// <value>The raw value.</value>
    public int RawValue
    {
        get;
        protected set;
    }
    
    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        StrAttribute.Setup(OnAttributeToggle);
		EndAttribute.Setup(OnAttributeToggle);
        DexAttribute.Setup(OnAttributeToggle);
    }

    /// <summary>
    /// Raises the attribute toggle event.
    /// </summary>
    /// <param name="toggle"> Toggle.</param>
    protected virtual void OnAttributeToggle(AttributeToggleVC toggle)
    {
    }

    /// <summary>
    /// Adds the value of the attribute.
    /// </summary>
    /// <returns>The value to attribute.</returns>
    /// <param name="remainder">Remainder.</param>
    /// <param name="attribute">Attribute.</param>
    protected int AddValueToAttribute(int remainder, AttributeToggleVC attribute)
    {
        // Current and uninjured values come from the character model, not from the toggle.
        int value = DataModel.Character.FindAttribute(attribute.Type).RawAttribute.Value;
        var max = DataModel.Character.FindAttribute(attribute.Type).RawAttribute.UninjuredValue;
        if(_isDamaging)
        {
            // Damage example: value 5 with remainder 7 ends at 0 and returns 2. A negative
            // remainder heals: value 5, max 8, remainder -6 ends at 8 and returns -3.
            value -= remainder;
            if(value > max)
            {
                remainder = -(value - max);
                value = max;
            }
            else if(value < 0)
            {
                remainder = -value;
                value = 0;
            }
            else
            {
                remainder = 0;
            }
        }
        else
        {
            // Healing example: value 5, max 8, remainder 6 ends at 8 and returns 2.
            value += remainder;
            if(value > max)
            {
                remainder = value - max;
                value = max;
            }
            else if(value < 0)
            {
                // The leftover stays negative here. For example, value 2 with remainder -5 ends at
                // 0 and returns -3.
                remainder = value;
                value = 0;
            }
            else
            {
                remainder = 0;
            }
        }
 
        attribute.ApplyAttributeValue(value);
        return remainder;
    }

    /// <summary>
    /// Checks the states.
    /// </summary>
    protected virtual void CheckStates()
    {
    }    

	/// <summary>
	/// Counts the zero attributes.
	/// </summary>
	/// <returns>The zero attributes.</returns>
	protected int CountZeroAttributes()
	{
		// Counts how many of the three toggles show a raw value of exactly zero, giving 0 to 3.
		int result = 0;

		if (EndAttribute.RawValue == 0)
		{
			result++;  
		}
		if (StrAttribute.RawValue == 0)
		{
			result++;   
		}
		if (DexAttribute.RawValue == 0)
		{
			result++;     
		}
		
		return result;
	}
}
