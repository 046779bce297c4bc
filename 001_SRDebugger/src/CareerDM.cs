/*
 * Exposes a career's name from the raw Career record, which it keeps.
 */
using com.torbelio.Traveller.DataModel;
using System.Collections.Generic;

public class CareerDM
{
    private Career _career;

    public string Name { get; private set; }
    public string Description { get; private set; }
    public List<SkillDM> SkillsGained { get; private set; }


    public CareerDM(Career career)
    {
        _career = career;
        Name = career.Name;
    }
}
