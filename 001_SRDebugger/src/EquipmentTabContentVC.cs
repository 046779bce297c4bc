/// <summary>
/// Marks this tab content as the equipment tab by returning Tabs.EQUIPMENT.
/// </summary>
public class EquipmentTabContentVC : TabContentVC
{
    public override Tabs tab
    {
        get { return Tabs.EQUIPMENT; }
    }
}
